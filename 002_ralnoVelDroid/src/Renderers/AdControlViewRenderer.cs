/*
 * Android renderer for the Forms AdControlView. On the first element change it builds one banner
 * AdView with the element's ad unit id, requests an ad and attaches a listener. The listener
 * reports back to the renderer. On a successful load, the renderer sets the element's
 * HeightRequest to the banner's measured height. On a failed load, it sets the height to zero, so
 * the bar only takes space while an ad is shown.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Android.Content;
using Android.Gms.Ads;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Lang;
using ralnoVel.Core.Attributes;
using ralnoVel.Core.Control;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Model;
using System.Threading.Tasks;
using AView = Android.Views.View;
using ViewGroupLayoutParams = Android.Views.ViewGroup.LayoutParams;



[assembly: ExportRenderer(typeof(AdControlView), typeof(ralnoVel.Droid.Renderers.AdControlViewRenderer))]

namespace ralnoVel.Droid.Renderers
{
	[Preserve]
	public class AdControlViewRenderer : ViewRenderer<AdControlView,AdView>
    {
		public AdControlViewRenderer(Context context) : base(context){

		}
		/// <summary>
		/// Resolved through the IoC gateway on every access, not cached.
		/// </summary>
		private IDatabaseServiceBase db { get { return DependencyService.Get<IIoCGateway>().Resolve<IDatabaseServiceBase>(); } }
		AdView adView;
		string adUnitId = string.Empty;
		AdSize adSize = AdSize.SmartBanner;




		AdView CreateNativeAdControl()
		{
			// Returning the cached banner keeps repeated calls from creating a second AdView.
			if (adView != null)
				return adView;

			var adControlView = Element;
			if (adControlView != null)
			{
				adUnitId = adControlView.AdUnitId;
				// Configure the native control with the canvas and unitid
				// https://developers.google.com/mobile-ads-sdk/docs/banner/android#setup


				

				adView = new AdView(Forms.Context);
				adView.AdSize = adSize;
				adView.AdUnitId = adUnitId; // this is just our google ID

				var masterLayout = new LinearLayout.LayoutParams(ViewGroupLayoutParams.WrapContent, ViewGroupLayoutParams.WrapContent);
				adView.LayoutParameters = masterLayout;
				
				
				
				var extras = new Bundle();
				bool IsOutsideEU = DependencyService.Get<IGdprService>().IsOutsideEu();
				// Premium ad style, or a user who is not outside the EU, sends npa "1". Only a
				// non-premium user outside the EU gets "0". The non-short-circuit | evaluates both
				// operands.
				if (db.GetAdStyle() == AdStyle.Premium | !IsOutsideEU)
					extras.PutString("npa", "1");
				else
					extras.PutString("npa", "0");

				//npa means do not show personalized ads

				// https://developers.google.com/admob/android/test-ads#enable_test_devices
				adView.LoadAd(new AdRequest.Builder()
					.AddNetworkExtrasBundle(Class.FromType(typeof(Google.Ads.Mediation.Admob.AdMobAdapter)), extras)
					.AddTestDevice("1A51665223E1F59181F88683919895A0")
					.AddTestDevice("DC19778336BEF75E05A02AECDD09690B")
					.AddTestDevice("073447E4FD95A64F8254D15795ECC35F")
					.AddTestDevice("0C8EBC1D7B48EAF6A366D7D9A9D87FAF")
					.Build());

				// Watch for Ad successful or failure to show and set the frame
				adView.AdListener = new CustomAdListener(this.Context,this);
				return adView;
			}

			// Without an element there is no ad unit id, so no banner is built.
			return null;
		}

		/// <summary>
		/// Forwards load success and failure codes to the owning renderer; clicks and closes are
		/// ignored.
		/// </summary>
		class CustomAdListener : AdListener
		{
			AdControlViewRenderer renderer;
			Context ctx;
			public CustomAdListener(Context context,AdControlViewRenderer renderer)
			{
				this.renderer = renderer;
				ctx = context;
			}

			public override void OnAdLoaded()
			{

				base.OnAdLoaded();
				renderer.OnAdLoaded();
			}

			public override void OnAdFailedToLoad(int ec)
			{
				renderer.OnAdLoadFailed(ec);
			}

			public override void OnAdClicked()
			{
			}

			public override void OnAdClosed()
			{
			}
		}

		void OnAdLoaded()
        {
			
			ShowAdBar();
		}

		async Task OnAdLoadFailed(int ec)
		{

			HideAdBar();
		}
		void HideAdBar()
		{
			if (Control != null && Element != null)
			{
				// Measures at the element's exact width with unconstrained height.
				Control.Measure(AView.MeasureSpec.MakeMeasureSpec((int)Element.Width, MeasureSpecMode.Exactly), AView.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
				Element.HeightRequest = 0;
				ForceLayout();
			}
		}
		void ShowAdBar() 
		{
			if (Control != null && Element != null)
			{
				Control.Measure(AView.MeasureSpec.MakeMeasureSpec((int)Element.Width, MeasureSpecMode.Exactly), AView.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
				// MeasuredHeight is in pixels while HeightRequest uses density-independent units.
				// For example, a 150 px banner at density 3.0 requests 50.
				Element.HeightRequest = Control.MeasuredHeight / Context.Resources.DisplayMetrics.Density;
				ForceLayout();
			}
		}

		protected override void OnElementChanged(ElementChangedEventArgs<AdControlView> e)
		{
			base.OnElementChanged(e);

			// The native control is built only when none exists, so later element changes keep the
			// same banner.
			if (Control == null)
			{
				CreateNativeAdControl();
				SetNativeControl(adView);
			}
		}
	}
}
