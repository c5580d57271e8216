/*
 * Checks three start-up services in one run. Opening Quick Start and History from Home must print
 * one "[firebase] screen" line per page. The History banner's renderer must request an ad for the
 * History unit id, flagged non-personalised or not by region. A second start must print HockeyApp
 * crash and metrics registration for the configured id.
 */
using System.Linq;
using Android.Gms.Ads;
using HockeyApp.Android;
using ralnoVel.Core.Control;
using ralnoVel.Core.Interfaces;
using ralnoVel.Droid.Renderers;
using ScaleTrainer.Config;
using ScaleTrainer.Droid.Services;
using ScaleTrainer.View;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    [Collection("App")]
    public class AdsAnalyticsCrashTests
    {
        readonly StartedApp _app;

        public AdsAnalyticsCrashTests(StartedApp app)
        {
            _app = app;
        }

        [Fact]
        public void PagesAreLoggedByName_BannerPagesRequestAnAd_CrashReportingIsRegistered()
        {
            var home = (HomeViewModel)_app.Home().BindingContext;
            string[] screens, ads;
            // Console lines are collected only while this block is open; Starting keeps those with
            // the given prefix.
            using (var printed = new Printed())
            {
                _app.Run(() => home.SettingsCommand.Execute(null));
                Assert.IsType<QuickStartPage>(_app.Page);
                _app.Home();
                _app.Run(() => home.HistoryCommand.Execute(null));
                Assert.IsType<HistoryPage>(_app.Page);
                screens = printed.Starting("[firebase] screen");
                ads = printed.Starting("[ads]");
            }
            // Each name appears twice per line, e.g. "[firebase] screen Home Page (Home Page)";
            // Home is logged again on the way back between the two commands.
            Assert.Equal(new[] { "Quick Start Page", "Home Page", "History Page" }.Select(n => $"[firebase] screen {n} ({n})"), screens);

            // The banner's renderer asks the ads service for the page's unit (none comes back, so
            // the bar folds away), non-personalised where consent law applies.
            var banner = _app.Shown<AdControlView>().Single();
            // The renderer is looked up on the app's thread; its Control is the AdView it shows.
            var renderer = Assert.IsType<AdControlViewRenderer>(_app.Run(() => Platform.GetRenderer(banner)));
            Assert.Equal(AdConfig.HistoryBannerIdDroid, renderer.Control.AdUnitId);
            // npa=1 asks AdMob for non-personalised ads; it is expected only when IsOutsideEu is
            // false.
            var npa = DependencyService.Get<IGdprService>().IsOutsideEu() ? "0" : "1";
            // Last() picks the most recent request, the History banner's; the text follows
            // AdRequest.ToString: adapter name, its extras bundle, then the test device count.
            Assert.Equal($"[ads] request for {AdConfig.HistoryBannerIdDroid} {{Google.Ads.Mediation.Admob.AdMobAdapter=Bundle[{{npa={npa}}}], test devices: 4}}", ads.Last());
            // The ads stub always answers "no fill", so the banner's height request ends at 0.
            Assert.Equal(0, _app.Run(() => banner.HeightRequest));

            // Crash reporting registers at each start with the configured id, uploading on its own.
            Assert.True(CrashManager.Listener.ShouldAutoUploadCrashes());
            var lines = _app.SecondStart();
            // The expected id is read from HockeyAppConfig, so the assertions follow whatever id
            // is configured.
            var id = new HockeyAppConfig().Id();
            Assert.Contains("[hockeyapp] crash reporting registered for " + id, lines);
            Assert.Contains("[hockeyapp] metrics registered for " + id, lines);
        }
    }
}
