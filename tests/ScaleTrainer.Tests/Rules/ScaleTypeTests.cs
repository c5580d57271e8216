/*
 * Checks that the scale-type view model lists only the minor forms switched on in settings, and
 * that it always lists the major scale. Each case saves the stored settings and writes the three
 * minor flags. It then builds the view model inside _app.Run and restores the saved settings in
 * finally, so later tests in the "App" collection read the database as it was.
 */
using System.Linq;
using ralnoVel.Core.Enums.Music;
using ScaleTrainer.Services;
using ScaleTrainer.Tests.Jobs;
using ScaleTrainer.ViewModel;
using Xunit;

namespace ScaleTrainer.Tests.Rules
{
    /// <summary>
    /// The scale types offered for adding follow the minor forms chosen in settings. Reads the
    /// started program's database.
    /// </summary>
    [Collection("App")]
    public class ScaleTypeTests
    {
        readonly StartedApp _app;

        public ScaleTypeTests(StartedApp app)
        {
            _app = app;
        }

        [Theory]
        [InlineData(true, false, false, new[] { ScaleType.MinorHarmonicScale })]
        [InlineData(false, true, true, new[] { ScaleType.MinorMelodicScale, ScaleType.MinorNaturalScale })]
        public void OnlyTheMinorFormsTurnedOnAreOffered(bool harmonic, bool melodic, bool natural, ScaleType[] offered)
        {
            var db = DatabaseService.Instance();
            var before = db.GetSettings();
            try
            {
                var settings = db.GetSettings();
                (settings.UseMinorHarmonic, settings.UseMinorMelodic, settings.UseMinorNatural) = (harmonic, melodic, natural);
                db.UpdateSettings(settings);
                // Only each listed item's Type is kept, so the assertions compare scale types
                // rather than list entries.
                var types = _app.Run(() => new ScaleTypeViewModel(false).ScaleList.Select(i => i.Type).ToList());
                var minors = new[] { ScaleType.MinorHarmonicScale, ScaleType.MinorMelodicScale, ScaleType.MinorNaturalScale };
                // Filtering the minor types keeps their listed order, so Assert.Equal also checks
                // order: with melodic and natural both on, melodic must come first.
                Assert.Equal(offered, types.Where(minors.Contains));
                Assert.Contains(ScaleType.MajorScale, types);
            }
            finally
            {
                db.UpdateSettings(before);
            }
        }
    }
}
