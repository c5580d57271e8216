// Stand-in for Mono.Android's Android.Graphics.Typeface: a SkiaSharp SKTypeface, read from the app's
// assets through AssetManager. While the font asset is not there, the default typeface is used.
using System.IO;
using Android.Content.Res;
using SkiaSharp;

namespace Android.Graphics
{
    public class Typeface : Java.Lang.Object
    {
        internal SKTypeface Native { get; }

        Typeface(SKTypeface native)
        {
            Native = native;
        }

        public static Typeface Default { get; } = new Typeface(SKTypeface.Default);

        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            try
            {
                using (var stream = mgr.Open(path))
                    return new Typeface(SKTypeface.FromStream(stream));
            }
            catch (FileNotFoundException)
            {
                return Default;
            }
            catch (DirectoryNotFoundException)
            {
                return Default;
            }
        }
    }
}
