// Stand-in for Mono.Android's Android.Graphics.Drawables.Drawable and BitmapDrawable: a drawable is
// only the Bitmap it shows.
using Android.Content.Res;

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }
}
