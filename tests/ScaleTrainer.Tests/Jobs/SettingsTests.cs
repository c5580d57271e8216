/*
 * Checks the settings page. The test-scale count is stepped with the add and remove images and
 * held between 5 and 100. The four switches are each saved to the database when flipped and are
 * shown again when the page is reopened. The starting settings are read first and written back in
 * finally, so later tests on the shared app see them unchanged.
 */
using System.Linq;
using ralnoVel.Core.Resources;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using ScaleTrainer.View;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    [Collection("App")]
    public class SettingsTests
    {
        readonly StartedApp _app;

        public SettingsTests(StartedApp app)
        {
            _app = app;
        }

        /// <summary>
        /// Starts from Home so that the menu opens from a known place.
        /// </summary>
        SettingsViewModel OpenSettings()
        {
            _app.Home();
            _app.Menu(CoreStrings.BtnSettings);
            return (SettingsViewModel)Assert.IsType<SettingsPage>(_app.Page).BindingContext;
        }

        [Fact]
        public void TestScalesUpAndDownWithinBounds_MinorFormsAndLongTonicSwitches_SavedAndReadBack()
        {
            var db = DatabaseService.Instance();
            var before = db.GetSettings();
            try
            {
                var vm = OpenSettings();
                var count = db.GetSettings().NumTestScales;
                _app.TapImage("add");
                _app.TapImage("add");
                _app.TapImage("remove");
                // Two adds and one remove make one net step, expected to be 5: from the default 5
                // the count reads 10. The starting count must be at most 90, or a step gets
                // clipped at 100.
                Assert.Equal(count + 5, db.GetSettings().NumTestScales);
                Assert.Contains(string.Format(Strings.SettingsTestCount, count + 5), _app.Shown<Label>().Select(l => l.Text));

                // Past the bounds the count stays at 5 and at 100.
                for (int i = 0; i < 25; i++)
                    _app.TapImage("remove");
                // Twenty-five removes are more than the 19 steps from 100 down to 5, so the count
                // has to stop at the floor whatever it was before.
                Assert.Equal(5, db.GetSettings().NumTestScales);
                for (int i = 0; i < 25; i++)
                    _app.TapImage("add");
                // Likewise, 25 adds are more than the 19 steps from 5 up to 100.
                Assert.Equal(100, db.GetSettings().NumTestScales);

                var switches = _app.Shown<Switch>();
                Assert.Equal(4, switches.Count);
                // All four flips happen in one Run, and each is expected to be saved on its own.
                _app.Run(() =>
                {
                    foreach (var s in switches)
                        s.IsToggled = !s.IsToggled;
                });
                var saved = db.GetSettings();
                // The tuple order (long tonic, harmonic, melodic, natural) is also the order of
                // the switches on the page, as the last assertion checks.
                Assert.Equal((!before.LongTonic, !before.UseMinorHarmonic, !before.UseMinorMelodic, !before.UseMinorNatural),
                    (saved.LongTonic, saved.UseMinorHarmonic, saved.UseMinorMelodic, saved.UseMinorNatural));

                vm = OpenSettings();
                Assert.Equal((100, saved.LongTonic, saved.UseMinorHarmonic, saved.UseMinorMelodic, saved.UseMinorNatural),
                    (vm.NumTestScales, vm.IsScaleLongTonic, vm.IsMinorHarmonic, vm.IsMinorMelodic, vm.IsMinorNatural));
                Assert.Equal(new[] { saved.LongTonic, saved.UseMinorHarmonic, saved.UseMinorMelodic, saved.UseMinorNatural }, _app.Shown<Switch>().Select(s => s.IsToggled));
            }
            finally
            {
                // Restores the settings and returns to Home even when an assertion failed.
                db.UpdateSettings(before);
                _app.Home();
            }
        }
    }
}
