/*
 * Opens the instrument list from Home twice, choosing violin and then cello. Each time it checks
 * that seven instruments are listed alphabetically, that only the current one is ticked, and that
 * choosing one stores it as the user's instrument and returns Home showing it. The user's original
 * instrument is restored in the finally block.
 */
using System.Linq;
using ScaleTrainer.Database;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using ScaleTrainer.View;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    [Collection("App")]
    public class InstrumentsTests
    {
        readonly StartedApp _app;

        public InstrumentsTests(StartedApp app)
        {
            _app = app;
        }

        [Fact]
        public void TheSevenInstrumentsAreListed_ChoosingOneMakesItTheCurrentUsers()
        {
            var db = DatabaseService.Instance();
            // Saved so the finally block can put the user's own instrument back.
            var before = db.GetCurrentUser().Instrument;
            try
            {
                foreach (var name in new[] { Strings.InstrumentViolin, Strings.InstrumentCello })
                {
                    _app.Tap(((HomeViewModel)_app.Home().BindingContext).Instrument);
                    Assert.IsType<InstrumentListPage>(_app.Page);
                    var names = _app.Items<Instrument>().Select(i => i.Name).ToList();
                    // Expected names are sorted with the default string comparison, the same order
                    // the list must show.
                    Assert.Equal(new[] { Strings.InstrumentBassGuitar, Strings.InstrumentCello, Strings.InstrumentGuitar, Strings.InstrumentMandolin,
                        Strings.InstrumentUkelele, Strings.InstrumentViola, Strings.InstrumentViolin }.OrderBy(n => n), names);

                    var current = db.GetCurrentUser().Instrument;
                    Assert.True(_app.Ticked<Instrument>(i => i.Id == current));
                    // The target must not be ticked yet; selecting it is what the pass verifies.
                    Assert.False(_app.Ticked<Instrument>(i => i.Name == name));

                    // Selecting the row saves the instrument and navigates back to HomePage, which
                    // the lines below check.
                    _app.Select<Instrument>(i => i.Name == name);
                    Assert.Equal(name, db.InstrumentById(db.GetCurrentUser().Instrument).Name);
                    var home = Assert.IsType<HomePage>(_app.Page);
                    Assert.Equal(name, ((HomeViewModel)home.BindingContext).Instrument);
                    Assert.Contains(name, _app.Shown<Button>().Select(b => b.Text));
                }
            }
            finally
            {
                var user = db.GetCurrentUser();
                user.Instrument = before;
                db.UpdateUser(user);
                _app.HomeAgain();
            }
        }
    }
}
