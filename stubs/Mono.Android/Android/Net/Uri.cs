// Stand-in for Mono.Android's Android.Net.Uri: a file path (with or without the file:// scheme)
// gives its Path.
namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        Uri(string path)
        {
            Path = path;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString.StartsWith("file://") ? uriString.Substring("file://".Length) : uriString);
        }

        public string Path { get; }
    }
}
