// Stand-in for Mono.Android's Android.Views.Display: the stand-in phone's one screen, 1080 x 1920
// pixels at 480 dpi (density 3, so 360 x 640 dp), in portrait.
using Android.Util;

namespace Android.Views
{
    public class Display : Java.Lang.Object
    {
        internal static readonly Display Default = new Display();

        /// <summary>The status bar's height in pixels (24 dp): the app's content is the screen below it.</summary>
        internal const int StatusBarPixels = 72;

        public void GetMetrics(DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = 1080;
            outMetrics.HeightPixels = 1920;
            outMetrics.DensityDpi = DisplayMetricsDensity.Xxhigh;
            outMetrics.Density = (int)outMetrics.DensityDpi / 160f;
        }
    }
}
