// Stand-in for Mono.Android's Android.Net.Uri: keeps the text it was parsed from; a file path (with
// or without the file:// scheme) gives its Path.
namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString)
        {
            return new StringUri(uriString);
        }

        public abstract string Path { get; }

        class StringUri : Uri
        {
            readonly string text;

            public StringUri(string text)
            {
                this.text = text;
            }

            public override string Path => text.StartsWith("file://") ? text.Substring("file://".Length) : text;

            public override string ToString() => text;
        }
    }
}
