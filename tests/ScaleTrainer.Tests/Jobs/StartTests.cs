/*
 * Checks what the first start in the empty HOME leaves behind and that a second start goes
 * straight to Home. FirstPage was taken when StartedApp launched, so the intro check holds
 * whichever test ran first. The seeded user, instrument, example syllabus and default settings are
 * then read through Home and DatabaseService. SecondStart runs the host in a new process on the
 * same HOME and returns what it printed up to its first page line.
 */
using System.Linq;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.ViewModels;
using ralnoVel.Core.Views;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using ScaleTrainer.View;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    [Collection("App")]
    public class StartTests
    {
        readonly StartedApp _app;

        public StartTests(StartedApp app)
        {
            _app = app;
        }

        [Fact]
        public void FirstStartShowsTheIntroThenTheRootPage_ALaterStartGoesStraightToTheRootPage()
        {
            var intro = Assert.IsType<IntroPage>(_app.FirstPage);
            Assert.Equal(4, ((IntroViewModel)intro.BindingContext).Pages.Count);
            _app.Home();

            var home = Assert.IsType<HomePage>(_app.Page);
            Assert.IsType<RootPage>(_app.Run(() => Application.Current.MainPage));
            var vm = (HomeViewModel)home.BindingContext;
            Assert.Equal(Strings.UserDefault, vm.User);
            Assert.Equal(Strings.InstrumentGuitar, vm.Instrument);
            Assert.Equal(Strings.SyllabusExample, vm.Syllabus);
            var db = DatabaseService.Instance();
            Assert.Equal(new[] { ScaleType.MajorScale, ScaleType.MajorArpeggio, ScaleType.MajorArpeggio, ScaleType.MajorScale,
                                 ScaleType.MinorNaturalScale, ScaleType.MinorArpeggio, ScaleType.MinorArpeggio,
                                 ScaleType.DominantSeventh, ScaleType.DominantSeventh },
                         db.GetCurrentSyllabus().Scales.OrderBy(s => s.Id).Select(s => s.Type));
            var settings = db.GetSettings();
            // These defaults hold only because the tests that change settings restore them
            // afterwards.
            Assert.Equal((5, true, false, false), (settings.NumTestScales, settings.UseMinorHarmonic, settings.UseMinorMelodic, settings.UseMinorNatural));

            // The last line returned is the first page printed by the second process.
            Assert.StartsWith("[page] HomePage", _app.SecondStart().Last());
            // The second start seeds nothing again.
            Assert.Single(db.GetAllSyllabus(), s => s.Name.StartsWith(Strings.SyllabusExample));
        }
    }
}
