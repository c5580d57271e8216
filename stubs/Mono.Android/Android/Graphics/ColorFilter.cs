// Stand-in for Mono.Android's Android.Graphics.ColorFilter and PorterDuffColorFilter: the filter is a
// SkiaSharp SKColorFilter that blends the given colour into what is drawn.
using SkiaSharp;

namespace Android.Graphics
{
    public class ColorFilter : Java.Lang.Object
    {
        internal SKColorFilter Native { get; }

        internal ColorFilter(SKColorFilter native)
        {
            Native = native;
        }
    }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
            : base(SKColorFilter.CreateBlendMode(color.ToSK(), mode.BlendMode))
        {
        }
    }
}
