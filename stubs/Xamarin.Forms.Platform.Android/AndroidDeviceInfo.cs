// Stand-in for Xamarin.Forms.Platform.Android's device info: the size of the stand-in phone's
// screen (the context's display metrics), in pixels and in Forms units (dp).
using Android.Content;
using Android.Util;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    class AndroidDeviceInfo : DeviceInfo
    {
        readonly DisplayMetrics metrics;

        public AndroidDeviceInfo(Context context)
        {
            metrics = context.Resources.DisplayMetrics;
            CurrentOrientation = metrics.HeightPixels >= metrics.WidthPixels ? DeviceOrientation.Portrait : DeviceOrientation.Landscape;
        }

        public override Size PixelScreenSize => new Size(metrics.WidthPixels, metrics.HeightPixels);

        public override Size ScaledScreenSize => new Size(metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);

        public override double ScalingFactor => metrics.Density;
    }
}
