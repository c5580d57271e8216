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
            var readings = Readings(10, NoteEnum.A, 4, 100)
                .Concat(Readings(1, NoteEnum.E, 5, 100))      // a one-reading glitch
                .Concat(Readings(9, NoteEnum.A, 4, 99))
                .Concat(Readings(2, NoteEnum.C, 5, 100, 0.001)) // too quiet: silence
                .Concat(Readings(12, NoteEnum.B, 4, 101))
                .Concat(Readings(12, NoteEnum.C, 5, 100.5f))
                .Concat(Readings(1, NoteEnum.D, 5, 100))       // the last reading is left out
                .ToList();
            var digests = new ObservableCollectionFast<Digest>();
            var filter = new NotesFilter(40, ref digests, false)
            {
                MinimumVolume = 0.01, NoiseFilter = 4, DropUntunedPc = 2
            };
            var updates = 0;
            filter.DigestsUpdated += (s, e) => updates++;

            filter.AddNotes(readings);
            filter.FilterAll();

            // The glitch becomes silence, short runs go, and the two in-tune runs of A4 around it
            // join into one covering the gap.
            Assert.Equal(new[] { "A4 0 20", "B4 22 12", "C5 34 12" },
                digests.Select(d => $"{d.Note.NoteValue}{d.Note.Octave} {d.Index} {d.DigestCount}"));
            Assert.Equal(10, digests[0].MiddleTick);
            Assert.Equal(1, updates);
        }

        [Fact]
        public void FilterAll_AveragesClosenessOverTheRun()
        {
            var readings = Readings(10, NoteEnum.D, 4, 100)
                .Concat(Readings(4, NoteEnum.G, 3, 96))
                .Concat(Readings(13, NoteEnum.G, 3, 101))
                .ToList();
            var digests = new ObservableCollectionFast<Digest>();
            var filter = new NotesFilter(40, ref digests, false) { MinimumVolume = 0.01 };

            filter.AddNotes(readings);
            filter.FilterAll();

            Assert.Equal(2, digests.Count);
            Assert.Equal(16, digests[1].DigestCount);
            Assert.Equal(99.75f, digests[1].AvgCloseness, 3);
        }
    }
}
