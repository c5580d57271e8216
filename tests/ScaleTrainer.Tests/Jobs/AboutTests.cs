/*
 * Drives the About page through the shared started app. It checks the page's first three labels
 * and that the contact button prints a view intent for the configured Twitter link. It then
 * answers the consent question twice and checks that each answer is stored and lets ads show again
 * on Home. The stored ad style, the region and the home page are put back in the finally block, so
 * later tests in the "App" collection start from the same state.
 */
using System;
using System.Linq;
using ralnoVel.Core.Control;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Model;
using ralnoVel.Core.Resources;
using ralnoVel.Core.Views;
using ralnoVel.Core.ViewModels;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    /// <summary>
    /// The "App" collection hands every class in it the same StartedApp; with parallel runs turned
    /// off, these classes take turns on it.
    /// </summary>
    [Collection("App")]
    public class AboutTests
    {
        readonly StartedApp _app;

        public AboutTests(StartedApp app)
        {
            _app = app;
        }

        /// <summary>
        /// True while a PrivacyPopup is among the elements the app currently shows.
        /// </summary>
        bool PrivacyPopupShown => _app.Shown<PrivacyPopup>().Any();

        [Fact]
        public void AboutShowsItsTexts_ContactOpensTheLink_ConsentAcceptAndBuyAreStoredAndDecideTheAds()
        {
            var db = DatabaseService.Instance();
            // Kept so the finally block can restore whatever consent answer was stored before this
            // test.
            var before = db.GetAdStyle();
            _app.Region("de-DE");
            try
            {
                _app.Home();
                _app.Menu(CoreStrings.BtnAbout);
                var about = (AboutViewModel)Assert.IsType<AboutPage>(_app.Page).BindingContext;
                // Take(3) compares only the first three labels in the order Shown yields them; any
                // further labels on the page are ignored.
                var labels = _app.Shown<Label>().Select(l => l.Text).Take(3);
                Assert.Equal(new[] { Strings.AppName, Strings.AboutMessage, Strings.AboutCopyright }, labels);

                // Printed returns what was written while the tap ran; opening the link appears as
                // an "[intent]" line, not a browser.
                var printed = _app.Printed(() => _app.Tap(CoreStrings.BtnContactUs));
                Assert.Contains("[intent] android.intent.action.VIEW " + DependencyService.Get<IAboutSettings>().TwitterLink(), printed);

                // Asked again, the person agrees, then chooses to buy ad removal instead (it ends unpaid):
                // each choice is stored, and with it ads may show again.
                foreach (var (answer, stored) in new[] { (CoreStrings.BtnConsent, AdStyle.Personalised), (CoreStrings.BtnRemoveAllAds, AdStyle.Premium) })
                {
                    // Changing consent resets the stored style to Unknown and reopens the popup;
                    // while it is unanswered, neither About nor Home shows ads.
                    _app.Tap(CoreStrings.BtnChangeConsent);
                    Assert.Equal(AdStyle.Unknown, db.GetAdStyle());
                    Assert.True(PrivacyPopupShown);
                    Assert.False(about.ShowAds);
                    // Home is opened with the popup still up, to check that the popup stays across
                    // navigation and that Home's view model also hides ads.
                    var home = (HomeViewModel)_app.Home().BindingContext;
                    Assert.True(PrivacyPopupShown);
                    Assert.False(home.ShowAds);
                    Assert.False(_app.Shown<AdControlView>().Any());

                    // First pass taps the consent button (stored as Personalised), second the
                    // remove-ads button (stored as Premium).
                    _app.Tap(answer);
                    Assert.Equal(stored, db.GetAdStyle());
                    Assert.False(PrivacyPopupShown);
                    Assert.True(home.ShowAds);
                    Assert.True(_app.Shown<AdControlView>().Any());
                    _app.Menu(CoreStrings.BtnAbout);
                    // The view model is read again because the next pass taps Change Consent on
                    // this newly opened About page.
                    about = (AboutViewModel)_app.Page.BindingContext;
                }
                // Buying ad removal ended unpaid: nothing is owned.
                Assert.False(db.GetPurchasedState(DependencyService.Get<IFeatures>().InAppAdsSku));
            }
            finally
            {
                db.SetAdStyle(before);
                _app.Region(null);
                _app.HomeAgain();
            }
        }
    }
}
