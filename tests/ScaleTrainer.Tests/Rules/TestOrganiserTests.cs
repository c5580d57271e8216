using System.Collections.Generic;
using System.Linq;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Model;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using ScaleTrainer.Database;
using ScaleTrainer.Services;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Rules
{
    /// <summary>
    /// How a test marks each expected note from the digests played, with the 2% tuning window
    /// TestMeViewModel passes.
    /// </summary>
    public class TestOrganiserTests
    {
        static ObservableCollectionFast<TimedNote> Expected(params NoteEnum[] notes)
        {
            return new ObservableCollectionFast<TimedNote>(
                notes.Select(n => new TimedNote(new MusicNote(n, 4, Length.Crotchet), Color.Black)));
        }

        static Digest Played(NoteEnum note, int index, float closeness)
        {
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
            var notes = Expected(NoteEnum.C, NoteEnum.D);
            var digests = new List<Digest> { Played(NoteEnum.C, 4, closeness), Played(NoteEnum.D, 14, 100) };

            new TestOrganiser().AnalyseTest(digests, ref notes, 2, 40);

            Assert.Equal(state, notes[0].State);
            Assert.Equal(state == NoteState.Ok ? Color.LimeGreen : Color.Gold, notes[0].NoteColor);
            Assert.Equal(NoteState.Ok, notes[1].State);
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

            Assert.Equal(new[] { NoteState.Ok, NoteState.Sharp, NoteState.Flat, NoteState.Missing }, notes.Select(n => n.State));
            Assert.Equal(new[] { Color.LimeGreen, Color.Gold, Color.Gold, Color.Red }, notes.Select(n => n.NoteColor));
            Assert.Equal(1, record.NotesOutOfKey);
            Assert.Equal(75, record.ScoreCorrectNotes);
            Assert.Equal(50, record.ScoreIntonation);
        }

        [Fact]
        public void PopulateScores_GivesAFifteenNoteScaleAllInTuneAHundred()
        {
            var notes = Expected(Enumerable.Repeat(NoteEnum.C, 15).ToArray());
            foreach (var n in notes)
                n.State = NoteState.Ok;
            var record = new TestMeRecord();

            new TestOrganiser().PopulateScores(record, new List<Digest>(), ref notes);

            Assert.Equal((100, 100), (record.ScoreCorrectNotes, record.ScoreIntonation));
        }
    }
}
