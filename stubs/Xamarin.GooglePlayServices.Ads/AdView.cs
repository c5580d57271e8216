// Stand-in for Xamarin.GooglePlayServices.Ads' banner: there is no ad service, so LoadAd prints
// the request ("[ads] request ...") and then, on the main thread, tells the listener that no ad
// came (OnAdFailedToLoad with ERROR_CODE_NO_FILL), as AdMob does when it has nothing to show.
// Measured, the banner takes its size's height (a smart banner is 50 dp high on a phone).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Gms.Ads
{
    public class AdView : ViewGroup
    {
        public AdView(Context context) : base(context)
        {
        }

        public AdSize AdSize { get; set; }

        public string AdUnitId { get; set; }

        public AdListener AdListener { get; set; }

        public void LoadAd(AdRequest request)
        {
            Console.WriteLine("[ads] request for " + AdUnitId + " " + request);
            new Handler(Looper.MainLooper).Post(() => AdListener?.OnAdFailedToLoad(AdRequest.ErrorCodeNoFill));
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var metrics = Context.Resources.DisplayMetrics;
            int height = (int)((AdSize?.Height ?? 0) * metrics.Density);
            SetMeasuredDimension(GetDefaultSize(metrics.WidthPixels, widthMeasureSpec), height);
        }
    }

    public sealed class AdSize : Java.Lang.Object
    {
        AdSize(int height)
        {
            Height = height;
        }

        /// <summary>The full width of the screen, 50 dp high on a phone.</summary>
        public static AdSize SmartBanner { get; } = new AdSize(50);

        public int Height { get; }
    }

    public sealed class AdRequest : Java.Lang.Object
    {
        public const int ErrorCodeNoFill = 3;

        readonly List<string> testDevices;
        readonly List<(Java.Lang.Class Adapter, Bundle Extras)> extras;

        AdRequest(List<string> testDevices, List<(Java.Lang.Class, Bundle)> extras)
        {
            this.testDevices = testDevices;
            this.extras = extras;
        }

        public override string ToString()
            => "{" + string.Join(", ", extras.Select(e => e.Adapter.Name + "=" + e.Extras)) + (testDevices.Count > 0 ? ", test devices: " + testDevices.Count : "") + "}";

        public sealed class Builder : Java.Lang.Object
        {
            readonly List<string> testDevices = new List<string>();
            readonly List<(Java.Lang.Class, Bundle)> extras = new List<(Java.Lang.Class, Bundle)>();

            public Builder AddNetworkExtrasBundle(Java.Lang.Class adapterClass, Bundle networkExtras)
            {
                extras.Add((adapterClass, networkExtras));
                return this;
            }

            public Builder AddTestDevice(string deviceId)
            {
                testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build() => new AdRequest(testDevices, extras);
        }
    }

    public abstract class AdListener : Java.Lang.Object
    {
        public virtual void OnAdClicked() { }
        public virtual void OnAdClosed() { }
        public virtual void OnAdFailedToLoad(int errorCode) { }
        public virtual void OnAdLoaded() { }
    }
}

namespace Google.Ads.Mediation.Admob
{
    /// <summary>The AdMob network adapter, named by its class when extras are handed to it.</summary>
    public class AdMobAdapter : Java.Lang.Object
    {
    }
}
