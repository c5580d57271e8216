/*
 * Checks how TestOrganiser marks expected notes from played digests, scores a test, and orders
 * scales for selection. Expected builds black crotchets in octave 4, and Played builds a digest
 * for one note in octave 4 with two equal closeness values. AnalyseTest is given the notes by ref
 * and sets each note's State and NoteColor. The selection test writes test records into the
 * database through _app.WithSyllabus, so the organiser's orderings read the stored history.
 */
using System.Collections.Generic;
using System.Linq;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Model;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using ScaleTrainer.Database;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using ScaleTrainer.Tests.Jobs;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Rules
{
    /// <summary>
    /// How a test marks each expected note from the digests played, with the 2% tuning window
    /// TestMeViewModel passes; and which scales a selection puts first, from the started
    /// program's database.
    /// </summary>
    [Collection("App")]
    public class TestOrganiserTests
    {
        readonly StartedApp _app;

        public TestOrganiserTests(StartedApp app)
        {
            _app = app;
        }

        /// <summary>
        /// Every note starts black with its State unset; the assertions then read what the
        /// organiser wrote.
        /// </summary>
        static ObservableCollectionFast<TimedNote> Expected(params NoteEnum[] notes)
        {
            return new ObservableCollectionFast<TimedNote>(
                notes.Select(n => new TimedNote(new MusicNote(n, 4, Length.Crotchet), Color.Black)));
        }

        static Digest Played(NoteEnum note, int index, float closeness)
        {
            // DigestCount is 10 for every digest, and the tests space indices 10 apart (4, 14, 24)
            // to place notes one after another.
            var d = new Digest { Note = new DetectedNote { NoteValue = note, Octave = 4 }, Index = index, DigestCount = 10 };
            d.ClosenessList.AddRange(new float?[] { closeness, closeness });
            return d;
        }

        [Theory]
        [InlineData(101.9f, NoteState.Ok)]
        [InlineData(98.1f, NoteState.Ok)]
        [InlineData(102.5f, NoteState.Sharp)]
        [InlineData(97.5f, NoteState.Flat)]
        public void AnalyseTest_MarksAPlayedNoteByItsTuning(float closeness, NoteState state)
        {
            // C is played twice; the second, in tune, is marked by its own tuning.
            var notes = Expected(NoteEnum.C, NoteEnum.D, NoteEnum.C);
            var digests = new List<Digest> { Played(NoteEnum.C, 4, closeness), Played(NoteEnum.D, 14, 100), Played(NoteEnum.C, 24, 100) };

            // A closeness of 100 is in tune with the window of 2: 101.9 and 98.1 stay inside and
            // are Ok, while 102.5 is Sharp and 97.5 is Flat.
            new TestOrganiser().AnalyseTest(digests, ref notes, 2, 40);

            Assert.Equal(state, notes[0].State);
            // An Ok note turns LimeGreen; a Sharp or Flat one turns Gold.
            Assert.Equal(state == NoteState.Ok ? Color.LimeGreen : Color.Gold, notes[0].NoteColor);
            Assert.Equal(new[] { NoteState.Ok, NoteState.Ok }, notes.Skip(1).Select(n => n.State));
        }

        [Theory]
        [InlineData(NoteEnum.C)]
        [InlineData(NoteEnum.F)]
        public void AnalyseTest_TakesTheTempoFromTheNotesPlayed_WhenTheFirstOrLastIsMissed(NoteEnum missed)
        {
            var scale = new[] { NoteEnum.C, NoteEnum.D, NoteEnum.E, NoteEnum.F };
            var played = scale.Where(n => n != missed).ToArray();
            var notes = Expected(scale);
            var alone = Expected(played);

            // A fresh list for each call, so neither AnalyseTest call sees digests the other used;
            // the three played notes sit at indices 4, 14 and 24.
            List<Digest> Digests() => played.Select((n, i) => Played(n, 4 + 10 * i, 100)).ToList();

            var record = new TestOrganiser().AnalyseTest(Digests(), ref notes, 2, 40);
            // The three played notes alone, as a scale of their own, give the reference tempo.
            var aloneRecord = new TestOrganiser().AnalyseTest(Digests(), ref alone, 2, 40);

            // The same as for the three notes played, taken as a scale of their own.
            Assert.Equal(aloneRecord.BeatsPerMin, record.BeatsPerMin);
            Assert.True(record.BeatsPerMin > 0);
        }

        [Fact]
        public void AnalyseLive_GoesOnFromTheNotesAlreadyGreen()
        {
            var notes = Expected(NoteEnum.C, NoteEnum.D).Cast<ColoredNote>().ToList();
            var organiser = new TestOrganiser();

            // The same organiser and notes list go to both calls: the C digest alone returns
            // false, and the later D digest completes the pair and returns true.
            Assert.False(organiser.AnalyseLive(new List<Digest> { Played(NoteEnum.C, 4, 100) }, notes, 2, out _));
            Assert.True(organiser.AnalyseLive(new List<Digest> { Played(NoteEnum.D, 14, 100) }, notes, 2, out var comment));
            Assert.Equal(Strings.LearnRight, comment);
        }

        [Fact]
        public void Selections_PutTheLowestIntonationOrTheFewestTestsFirst()
        {
            _app.WithSyllabus(syllabus =>
            {
                var db = DatabaseService.Instance();
                var (once, thrice, twice) = (syllabus.Scales[0], syllabus.Scales[1], syllabus.Scales[2]);
                // once gets one record scoring 90, thrice three records scoring 40, and twice two
                // records scoring 70.
                foreach (var (scale, times, score) in new[] { (once, 1, 90), (thrice, 3, 40), (twice, 2, 70) })
                    for (var i = 0; i < times; i++)
                        db.AddTestRecord(new TestMeRecord { UserId = db.GetCurrentUserId(), SyllabusId = syllabus.Id, ScaleId = scale.Id, ScoreIntonation = score });
                var organiser = new TestOrganiser();

                // thrice has the lowest intonation, 40, so it comes first.
                Assert.Equal(thrice.Id, organiser.SelectionWeakestFirst()[0].Id);
                // Ordered by record count 1, 2, 3, which differs from both the intonation order
                // and the syllabus order.
                Assert.Equal(new[] { once.Id, twice.Id, thrice.Id }, organiser.LeastPlayedFirst().Select(s => s.Id));
            },
                new SyllabusScale { Tonic = NoteEnum.C, Type = ScaleType.MajorScale, NumOctaves = OctaveType.Octave1 },
                new SyllabusScale { Tonic = NoteEnum.D, Type = ScaleType.MajorScale, NumOctaves = OctaveType.Octave1 },
                new SyllabusScale { Tonic = NoteEnum.E, Type = ScaleType.MajorScale, NumOctaves = OctaveType.Octave1 });
        }

        [Fact]
        public void AnalyseTest_MarksMissingNotesAndScoresTheTest()
        {
            var notes = Expected(NoteEnum.C, NoteEnum.D, NoteEnum.E, NoteEnum.F);
            var digests = new List<Digest>
            {
                Played(NoteEnum.C, 4, 100),
                Played(NoteEnum.D, 14, 110),
                Played(NoteEnum.G_Sharp, 24, 100), // not in the scale
                Played(NoteEnum.E, 34, 90),
            };

            var record = new TestOrganiser().AnalyseTest(digests, ref notes, 2, 40);

            // C at 100 is Ok, D at 110 is Sharp, E at 90 is Flat, and F has no digest so it is
            // Missing; G sharp is not in the scale and only counts as out of key.
            Assert.Equal(new[] { NoteState.Ok, NoteState.Sharp, NoteState.Flat, NoteState.Missing }, notes.Select(n => n.State));
            Assert.Equal(new[] { Color.LimeGreen, Color.Gold, Color.Gold, Color.Red }, notes.Select(n => n.NoteColor));
            Assert.Equal(1, record.NotesOutOfKey);
            // 75 matches three of the four expected notes found.
            Assert.Equal(75, record.ScoreCorrectNotes);
            Assert.Equal(50, record.ScoreIntonation);
        }

        [Fact]
        public void PopulateScores_GivesAFifteenNoteScaleAllInTuneAHundred()
        {
            // Fifteen notes do not divide 100 evenly, so the case checks that an all-Ok scale
            // still scores exactly 100 on both counts, with no digests at all.
            var notes = Expected(Enumerable.Repeat(NoteEnum.C, 15).ToArray());
            foreach (var n in notes)
                n.State = NoteState.Ok;
            var record = new TestMeRecord();

            new TestOrganiser().PopulateScores(record, new List<Digest>(), ref notes);

            Assert.Equal((100, 100), (record.ScoreCorrectNotes, record.ScoreIntonation));
        }
    }
}
