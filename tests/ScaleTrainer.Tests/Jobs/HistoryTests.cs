/*
 * Stores five test records for the current user against a three-scale syllabus, opens History and
 * checks one summary row per scale tested on the current instrument. A record made on another
 * instrument must not count, and a scale never tested must get no row.
 */
using System;
using System.Linq;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using ScaleTrainer.Database;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    [Collection("App")]
    public class HistoryTests
    {
        readonly StartedApp _app;

        public HistoryTests(StartedApp app)
        {
            _app = app;
        }

        [Fact]
        public void HistoryListsTheStoredResultsOfEachScaleTested_OnTheCurrentInstrument()
        {
            _app.WithSyllabus(syllabus =>
            {
                var db = DatabaseService.Instance();
                var user = db.GetCurrentUser();
                var day = new DateTime(2024, 3, 1);
                // Adds one record dated days after the base day, stored as ticks.
                void Stored(SyllabusScale scale, int days, int score, int instrument)
                {
                    db.AddTestRecord(new TestMeRecord { UserId = user.Id, InstrumentId = instrument, SyllabusId = syllabus.Id, ScaleId = scale.Id, Date = day.AddDays(days).Ticks, ScoreTotal = score });
                }
                var scales = syllabus.Scales;
                // Scale 0 is stored out of date order (days 0, 2, 1), so "last" must come from the
                // date, not from insertion order.
                Stored(scales[0], 0, 90, user.Instrument);
                Stored(scales[0], 2, 60, user.Instrument);
                Stored(scales[0], 1, 75, user.Instrument);
                Stored(scales[2], 1, 40, user.Instrument);
                // This record uses another instrument, so scale 2 keeps only its day-1 score.
                Stored(scales[2], 3, 100, user.Instrument + 1);

                _app.TapTile(Strings.HistoryButton);
                var vm = Assert.IsType<HistoryViewModel>(_app.Page.BindingContext);
                // Same object, not equal contents: the list binds to the view model's collection
                // itself.
                Assert.Same(vm.Summaries, _app.Shown<ListView>().Single().ItemsSource);
                Assert.Contains(syllabus.Name, vm.TopMessage);
                // Scale 0: last is the day-2 score 60, best 90, average (90+60+75)/3 = 75, three
                // tests. Scale 2: 40 for all three from its single record. Scale 1 has no records
                // and no row.
                Assert.Equal(new[]
                {
                    (scales[0].Summary, 60f, 90f, 75f, string.Format(Strings.HistorySummary, 3, day.AddDays(2).ToString("d"))),
                    (scales[2].Summary, 40f, 40f, 40f, string.Format(Strings.HistorySummary, 1, day.AddDays(1).ToString("d"))),
                }, vm.Summaries.Select(s => (s.ScaleName, s.LastScore, s.BestScore, s.AverageScore, s.LastPlayed)));
            },
                new SyllabusScale { Tonic = NoteEnum.D, Type = ScaleType.MajorScale, NumOctaves = OctaveType.Octave1 },
                new SyllabusScale { Tonic = NoteEnum.A, Type = ScaleType.MinorNaturalScale, NumOctaves = OctaveType.Octave1 },
                new SyllabusScale { Tonic = NoteEnum.C, Type = ScaleType.MajorScale, NumOctaves = OctaveType.Octave2 });
        }
    }
}
