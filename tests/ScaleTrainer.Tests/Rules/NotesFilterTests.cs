/*
 * Feeds lists of DetectedNote readings into NotesFilter and checks the Digest runs it builds in
 * the collection passed by ref. The cases cover noise and quiet readings being dropped, closeness
 * averaged over a run, live filtering in blocks, and note lengths taken from run lengths at a
 * tempo. Batch use (AddNotes, then FilterAll) and live use (the constructor's third argument true,
 * where AddNotes alone updates the digests) are both covered.
 */
using System.Collections.Generic;
using System.Linq;
using ralnoVel.Core.Audio;
using ralnoVel.Core.Model;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using Xunit;

namespace ScaleTrainer.Tests.Rules
{
    public class NotesFilterTests
    {
        /// <summary>
        /// Builds count identical readings. A null note gets a null Closeness, and Volume defaults
        /// to 0.5, well above the 0.01 gate most tests set.
        /// </summary>
        static IEnumerable<DetectedNote> Readings(int count, NoteEnum? note, int octave, float closeness, double volume = 0.5)
        {
            return Enumerable.Range(0, count).Select(_ => new DetectedNote
            {
                NoteValue = note, Octave = octave, Closeness = note == null ? null : closeness, Volume = volume
            });
        }

        [Fact]
        public void FilterAll_GroupsReadingsIntoDigestsDroppingNoise()
        {
            // The 47 readings fall at these indices: A4 0–9, glitch 10, A4 11–19, quiet C5 20–21,
            // B4 22–33, C5 34–45, D5 46. The A runs and the glitch merge into one run from 0 with
            // 20 readings. The quiet pair is dropped, so B4 starts at 22.
            var readings = Readings(10, NoteEnum.A, 4, 100)
                .Concat(Readings(1, NoteEnum.E, 5, 100))      // a one-reading glitch
                .Concat(Readings(9, NoteEnum.A, 4, 99))
                .Concat(Readings(2, NoteEnum.C, 5, 100, 0.001)) // too quiet: silence
                .Concat(Readings(12, NoteEnum.B, 4, 101))
                .Concat(Readings(12, NoteEnum.C, 5, 100.5f))
                .Concat(Readings(1, NoteEnum.D, 5, 100))       // the last reading is left out
                .ToList();
            var digests = new ObservableCollectionFast<Digest>();
            // MinimumVolume 0.01 lies above the 0.001 readings, so those two count as silence.
            var filter = new NotesFilter(40, ref digests, false)
            {
                MinimumVolume = 0.01, NoiseFilter = 4, DropUntunedPc = 2
            };
            var updates = 0;
            filter.DigestsUpdated += (s, e) => updates++;

            filter.AddNotes(readings);
            filter.FilterAll();

            // The glitch becomes its window's common note, A4, and short runs go.
            Assert.Equal(new[] { "A4 0 20", "B4 22 12", "C5 34 12" },
                digests.Select(d => $"{d.Note.NoteValue}{d.Note.Octave} {d.Index} {d.DigestCount}"));
            // MiddleTick is the middle of the first run: 0 + 20 / 2 = 10.
            Assert.Equal(10, digests[0].MiddleTick);
            // DigestsUpdated is raised once for the whole FilterAll pass, not once per digest.
            Assert.Equal(1, updates);
        }

        [Fact]
        public void FilterAll_AveragesClosenessOverTheRun()
        {
            var readings = Readings(1, NoteEnum.D, 4, 91)
                .Concat(Readings(9, NoteEnum.D, 4, 100))
                .Concat(Readings(4, NoteEnum.G, 3, 96))
                .Concat(Readings(13, NoteEnum.G, 3, 101))
                .ToList();
            var digests = new ObservableCollectionFast<Digest>();
            var filter = new NotesFilter(40, ref digests, false) { MinimumVolume = 0.01 };

            filter.AddNotes(readings);
            filter.FilterAll();

            Assert.Equal(2, digests.Count);
            // The first run is one reading at 91 and nine at 100: (91 + 9 × 100) / 10 = 99.1.
            Assert.Equal(99.1f, digests[0].AvgCloseness, 3);
            // Of the 17 G3 readings the last is left out, giving 16. Their average is (4 × 96 + 12
            // × 101) / 16 = 99.75.
            Assert.Equal(16, digests[1].DigestCount);
            Assert.Equal(99.75f, digests[1].AvgCloseness, 3);
        }

        [Fact]
        public void FilterAll_WithoutAVolumeGateKeepsEveryReading()
        {
            var digests = new ObservableCollectionFast<Digest>();
            var filter = new NotesFilter(40, ref digests, false);

            // With no MinimumVolume set, the volume-0 A readings are kept. The eleventh B reading
            // is the last one and is left out, so B4 counts 10.
            filter.AddNotes(Readings(10, NoteEnum.A, 4, 100, 0).Concat(Readings(11, NoteEnum.B, 4, 100)).ToList());
            filter.FilterAll();

            Assert.Equal(new[] { "A4 0 10", "B4 10 10" },
                digests.Select(d => $"{d.Note.NoteValue}{d.Note.Octave} {d.Index} {d.DigestCount}"));
        }

        [Fact]
        public void LiveFiltering_CountsEachReadingOnce_AndStartsAgainAfterReset()
        {
            var digests = new ObservableCollectionFast<Digest>();
            var filter = new NotesFilter(40, ref digests, true) { MinimumVolume = 0.01 };

            // Blocks of 10 readings: the first pass takes 0-9, the second 10-19.
            filter.AddNotes(Readings(15, NoteEnum.A, 4, 100).ToList());
            filter.AddNotes(Readings(10, NoteEnum.A, 4, 100).ToList());
            // Twenty-five readings give 20, because only whole blocks of 10 are taken; the five
            // left over wait for a later block.
            Assert.Equal(20, digests.Single().DigestCount);

            // A new recording, as the player's reset clears the digests and the filter.
            digests.Clear();
            filter.Reset();
            filter.AddNotes(Readings(15, NoteEnum.B, 4, 100).ToList());
            // After Reset the index starts from 0 again, and again only the first block of 10 out
            // of 15 is digested.
            Assert.Equal("B4 0 10", digests.Select(d => $"{d.Note.NoteValue}{d.Note.Octave} {d.Index} {d.DigestCount}").Single());
        }

        [Fact]
        public void LiveFiltering_OfALowInstrumentsFewReadingsASecond_StepsOneReadingAtATime()
        {
            // A bass guitar's 27 readings a second, as the players ask 40 steps a second.
            var digests = new ObservableCollectionFast<Digest>();
            var filter = new NotesFilter(27, ref digests, true) { MinimumVolume = 0.01, TicksDivider = 40 };

            filter.AddNotes(Readings(12, NoteEnum.E, 1, 100).ToList());

            // Twelve readings give a run of 11 rather than a block of 10, since the filter steps
            // one reading at a time here.
            Assert.Equal(11, digests.Single().DigestCount);
        }

        [Fact]
        public void UpdateNotesFromDigests_GivesEachRunItsLengthAtTheTempo()
        {
            // 40 ticks a second at 120 beats a minute: a crotchet is 20 ticks, a dotted quaver 15.
            var digests = new ObservableCollectionFast<Digest>();
            var filter = new NotesFilter(40, ref digests, false) { TempoBpm = 120, DigestTicksPerSecond = 40 };
            // The digests are added directly, without AddNotes, so only UpdateNotesFromDigests is
            // under test.
            filter.Digests.AddRange(new[] { (NoteEnum.A, 0, 20), (NoteEnum.B, 20, 13), (NoteEnum.C, 33, 20) }.Select(r =>
                new Digest { Note = new DetectedNote { NoteValue = r.Item1, Octave = 4 }, Index = r.Item2, DigestCount = r.Item3 }));
            var notes = new ObservableCollectionFast<MusicNote>();

            filter.UpdateNotesFromDigests(notes);

            // A quaver is 10 ticks, half a 20-tick crotchet. The run of 13 is nearer the dotted
            // quaver's 15 than the quaver's 10, so it comes out as a dotted quaver.
            Assert.Equal(new[] { "Crotchet False", "Quaver True", "Crotchet False" }, notes.Select(n => $"{n.Length} {n.IsDotted}"));
        }
    }
}
