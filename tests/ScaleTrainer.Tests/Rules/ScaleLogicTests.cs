/*
 * Checks ScaleLogic and the key helpers on music notes. The tests cover a scale's notes going up
 * and down spelled in its key, their lengths, the lowest start an instrument allows, and the key
 * chosen for a tonic and scale type. They also cover how theoretical keys become playable ones,
 * finding the played scale among digests, and the octave shift that puts a scale onto a guitar's
 * frets. Scale builds a scale's notes from a tonic, type, start octave and octave count, using the
 * scale's own key.
 */
using System.Collections.Generic;
using System.Linq;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using ScaleTrainer.Tests.Jobs;
using Xunit;

namespace ScaleTrainer.Tests.Rules
{
    public class ScaleLogicTests
    {
        static List<MusicNote> Scale(NoteEnum tonic, ScaleType type, int octave, OctaveType octaves, bool longTonic = true)
        {
            var scale = new MusicScale { Tonic = tonic, Type = type, NumOctaves = octaves };
            var start = new SimpleNote(tonic, octave);
            // The start note is also passed as the lowest note allowed, so the scale begins where
            // it was asked to.
            return ScaleLogic.NotesForScale(tonic, type, start, octaves, scale.GetKey(), longTonic, start);
        }

        [Theory]
        [InlineData(NoteEnum.D, ScaleType.MajorScale, 4, OctaveType.Octave1, "D4 E4 F#4 G4 A4 B4 C#5 D5 C#5 B4 A4 G4 F#4 E4 D4")]
        [InlineData(NoteEnum.A_Sharp, ScaleType.MajorScale, 3, OctaveType.Octave1, "Bb3 C4 D4 Eb4 F4 G4 A4 Bb4 A4 G4 F4 Eb4 D4 C4 Bb3")]
        [InlineData(NoteEnum.A, ScaleType.MinorHarmonicScale, 3, OctaveType.Octave1, "A3 B3 C4 D4 E4 F4 G#4 A4 G#4 F4 E4 D4 C4 B3 A3")]
        [InlineData(NoteEnum.A, ScaleType.MinorMelodicScale, 3, OctaveType.Octave1, "A3 B3 C4 D4 E4 F#4 G#4 A4 G4 F4 E4 D4 C4 B3 A3")]
        [InlineData(NoteEnum.D, ScaleType.ChromaticScale, 4, OctaveType.Octave1, "D4 D#4 E4 F4 F#4 G4 G#4 A4 A#4 B4 C5 C#5 D5 Db5 C5 B4 Bb4 A4 Ab4 G4 Gb4 F4 E4 Eb4 D4")]
        [InlineData(NoteEnum.F, ScaleType.MajorArpeggio, 3, OctaveType.Octave2, "F3 A3 C4 F4 A4 C5 F5 C5 A4 F4 C4 A3 F3")]
        [InlineData(NoteEnum.G, ScaleType.DominantSeventh, 3, OctaveType.Octave1, "G3 B3 D4 F4 G4 F4 D4 B3 G3")]
        [InlineData(NoteEnum.E, ScaleType.PentatonicMinor, 2, OctaveType.Octave1, "E2 G2 A2 B2 D3 E3 D3 B2 A2 G2 E2")]
        public void NotesForScale_GoesUpAndDownSpelledInKey(NoteEnum tonic, ScaleType type, int octave, OctaveType octaves, string expected)
        {
            // A# major is spelled as Bb. The chromatic scale uses sharps going up and flats coming
            // down. Each case climbs to the top tonic once and returns to the start.
            Assert.Equal(expected, Practice.Spelled(Scale(tonic, type, octave, octaves)));
        }

        [Theory]
        [InlineData(ScaleType.MajorScale, true, Length.Crotchet, false)]
        [InlineData(ScaleType.MajorArpeggio, true, Length.Crotchet, true)]
        [InlineData(ScaleType.MajorScale, false, Length.Quaver, false)]
        public void NotesForScale_QuaversWithLongFinalTonic(ScaleType type, bool longTonic, Length last, bool dotted)
        {
            var notes = Scale(NoteEnum.C, type, 4, OctaveType.Octave2, longTonic);

            // Every note but the last is a quaver. With longTonic the last is a crotchet, dotted
            // for the arpeggio; without it, the last is a quaver too.
            Assert.All(notes.Take(notes.Count - 1), n => Assert.Equal(Length.Quaver, n.Length));
            Assert.Equal(last, notes[notes.Count - 1].Length);
            Assert.Equal(dotted, notes[notes.Count - 1].IsDotted);
        }

        [Fact]
        public void NotesForScale_StartsNoLowerThanTheInstrument()
        {
            // G3 is the lowest note, so a C scale asked to start at C3 starts an octave up at C4,
            // which LowestNoteOnInstrument also reports.
            var lowest = new SimpleNote(NoteEnum.G, 3);
            var start = ScaleLogic.LowestNoteOnInstrument(lowest, NoteEnum.C);
            var notes = ScaleLogic.NotesForScale(NoteEnum.C, ScaleType.MajorScale, new SimpleNote(NoteEnum.C, 3), OctaveType.Octave1,
                new MusicKey(KeyType.Major, NoteEnum.C), false, lowest);

            Assert.Equal("C4", Practice.Spelled(new[] { start }));
            Assert.Equal("C4", Practice.Spelled(notes.Take(1)));
        }

        [Theory]
        [InlineData(NoteEnum.C_Sharp, ScaleType.MajorScale, NoteEnum.D_Flat, KeyType.Major, 0, 5)]
        [InlineData(NoteEnum.E, ScaleType.MajorScale, NoteEnum.E, KeyType.Major, 4, 0)]
        [InlineData(NoteEnum.C_Sharp, ScaleType.MinorHarmonicScale, NoteEnum.C_Sharp, KeyType.Minor, 4, 0)]
        [InlineData(NoteEnum.D, ScaleType.MinorArpeggio, NoteEnum.D, KeyType.Minor, 0, 1)]
        [InlineData(NoteEnum.A_Sharp, ScaleType.MinorNaturalScale, NoteEnum.B_Flat, KeyType.Minor, 0, 5)]
        [InlineData(NoteEnum.D, ScaleType.DominantSeventh, NoteEnum.G, KeyType.Major, 1, 0)]
        [InlineData(NoteEnum.F_Sharp, ScaleType.ChromaticScale, NoteEnum.C, KeyType.Major, 0, 0)]
        public void GetKey_SpellsTheKeyWithFewestAccidentals(NoteEnum tonic, ScaleType type, NoteEnum keyNote, KeyType keyType, int sharps, int flats)
        {
            // C# major with seven sharps is taken as Db major with five flats, and A# minor as Bb
            // minor. A dominant seventh on D takes G major, whose fifth D is. A chromatic scale
            // gets C major, with no accidentals.
            var key = new MusicScale { Tonic = tonic, Type = type }.GetKey();

            Assert.Equal(keyNote, key.Note);
            Assert.Equal(keyType, key.Type);
            Assert.Equal(sharps, key.SharpCount());
            Assert.Equal(flats, key.FlatCount());
        }

        [Theory]
        [InlineData(KeyType.Major, NoteEnum.F, KeyType.Major, NoteEnum.F, "A Bb C D E F G")]
        [InlineData(KeyType.Major, NoteEnum.C_Sharp, KeyType.Major, NoteEnum.C_Sharp, "A# B# C# D# E# F# G#")]
        [InlineData(KeyType.Major, NoteEnum.G_Sharp, KeyType.Major, NoteEnum.A_Flat, "Ab Bb C Db Eb F G")]
        [InlineData(KeyType.Minor, NoteEnum.D_Flat, KeyType.Minor, NoteEnum.C_Sharp, "A B C# D# E F# G#")]
        public void MusicKey_TheoreticalKeysBecomePlayableSignatures(KeyType type, NoteEnum note, KeyType expectedType, NoteEnum expectedNote, string notes)
        {
            var key = new MusicKey(type, note);
            // F and C# major stay as they are, G# major becomes Ab major, and Db minor becomes C#
            // minor. GetNotes on the given key lists the notes of the playable key, from A
            // upwards.
            var playable = key.GetNonTheoreticalKey();

            Assert.Equal(expectedNote, playable.Note);
            Assert.Equal(expectedType, playable.Type);
            Assert.Equal(notes, string.Join(" ", key.GetNotes().Select(n => n.DisplayableString())));
        }

        [Theory]
        [InlineData(NoteEnum.A, ScaleType.MinorMelodicScale, 3, OctaveType.Octave2, NoteEnum.C)]
        [InlineData(NoteEnum.A, ScaleType.MinorNaturalScale, 3, OctaveType.Octave1, NoteEnum.A)]
        public void FindBestFitScale_FindsThePlayedScale(NoteEnum tonic, ScaleType type, int octave, OctaveType octaves, NoteEnum expected)
        {
            var digests = new List<Digest>();
            // A glitch before the scale, silence and a wrong note inside it.
            foreach (var n in new[] { new SimpleNote(NoteEnum.F, 6), null }.Concat(Scale(tonic, type, octave, octaves)))
                digests.Add(new Digest { Note = new DetectedNote { NoteValue = n?.NoteValue, Octave = n?.Octave ?? 0 } });
            // Index 5 is the scale's fourth note, after the glitch and the silence: D4 for these A
            // scales, changed here to C#.
            digests[5].Note.NoteValue = NoteEnum.C_Sharp;

            var found = ScaleLogic.FindBestFitScale(digests, new MusicNote(expected, octave));

            Assert.Equal(type, found.Type);
            Assert.Equal(octaves, found.NumOctaves);
            Assert.Equal(octave, found.StartOctave);
            // Only an enharmonic match of the tonic is required, so a differently spelled tonic
            // still passes.
            Assert.True(found.Tonic.EnharmonicMatch(tonic));
        }

        [Fact]
        public void FindBestFitScale_NothingPlayedIsNoScale()
        {
            // A single digest with no note counts as nothing played, and the result is null.
            var silence = new List<Digest> { new Digest { Note = new DetectedNote() } };

            Assert.Null(ScaleLogic.FindBestFitScale(silence, new MusicNote(NoteEnum.C, 4)));
        }

        [Theory]
        [InlineData(0, 22, null, 0)]
        [InlineData(12, 22, null, 1)]
        [InlineData(20, 22, null, int.MaxValue)]
        [InlineData(0, 22, "E2 A2", 1)]
        public void FindBestOctaveOffset_MovesTheScaleOntoTheFrets(int minFret, int maxFret, string ignore, int expected)
        {
            // Standard tuning E2 A2 D3 G3 B3 E4, built by pairing each string's letter with its
            // octave.
            var guitar = new[] { NoteEnum.E, NoteEnum.A, NoteEnum.D, NoteEnum.G, NoteEnum.B, NoteEnum.E }
                .Zip(new[] { 2, 2, 3, 3, 3, 4 }, (n, o) => new SimpleNote(n, o)).ToList();
            // Each ignored token is a letter followed by an octave digit, such as "E2"; s[1] - '0'
            // turns that digit into its number.
            var ignored = ignore?.Split(' ').Select(s => new SimpleNote(System.Enum.Parse<NoteEnum>(s.Substring(0, 1)), s[1] - '0')).ToList();
            var notes = Scale(NoteEnum.C, ScaleType.MajorScale, 3, OctaveType.Octave1);

            // The C major scale from C3 fits frets 0–22 as it is. Frets 12–22 need it one octave
            // up. No shift fits frets 20–22, which is reported as int.MaxValue. With the E2 and A2
            // strings ignored, it also moves up one octave.
            Assert.Equal(expected, notes.FindBestOctaveOffset(guitar, ignored, minFret, maxFret));
        }
    }
}
