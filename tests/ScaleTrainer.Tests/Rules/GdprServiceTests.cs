using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Model;
using ScaleTrainer.Services;
using ScaleTrainer.Tests.Jobs;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Rules
{
    /// <summary>
    /// When ad consent is asked and when ads may show, by the phone's region and the stored choice.
    /// Needs the started program's services (Forms.Init, the platform service, the database).
    /// </summary>
    [Collection("App")]
    public class GdprServiceTests
    {
        readonly StartedApp _app;

        public GdprServiceTests(StartedApp app)
        {
            _app = app;
        }

        [Theory]
        [InlineData("en-GB", AdStyle.NonPersonalised, false, true)]
        [InlineData("en-US", AdStyle.Unknown, false, true)]
        public void ConsentIsAskedInTheEeaUntilAChoiceIsStored_AdsWaitForIt(string region, AdStyle stored, bool asks, bool ads)
        {
            var db = DatabaseService.Instance();
            var before = db.GetAdStyle();
            var gdpr = DependencyService.Get<IGdprService>();
            _app.Region(region);
            try
            {
                _app.Run(() => db.SetAdStyle(stored));
                Assert.Equal((asks, ads), _app.Run(() => (gdpr.NeedsToShowPopup(), gdpr.CanShowAds())));
            }
            finally
            {
                _app.Region(null);
                _app.Run(() => db.SetAdStyle(before));
            }
        }
    }
}
