// Stand-in for Mono.Android's Android.Util.DisplayMetrics: the size and density of a display, as
// Display.GetMetrics fills it in.
namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels;
        public int HeightPixels;
        public float Density;
        public DisplayMetricsDensity DensityDpi;
    }

    public enum DisplayMetricsDensity
    {
        Low = 120,
        Medium = 160,
        High = 240,
        Xhigh = 320,
        Xxhigh = 480,
        Xxxhigh = 640,
    }
}
