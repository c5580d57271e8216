using System;
using System.Collections.Generic;
using System.Linq;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Services.AudioPitchDetection;

namespace ralnoVel.Core.Model.Music
{
    /// <summary>
    /// Scales as notes: which notes a scale has, how they are spelled and which scale a list of
    /// played notes was.
    /// </summary>
    public static class ScaleLogic
    {
        // Usual key names by pitch class from C: fewest accidentals, F# rather than Gb.
        private static readonly NoteEnum[] MajorKeys =
        {
            NoteEnum.C, NoteEnum.D_Flat, NoteEnum.D, NoteEnum.E_Flat, NoteEnum.E, NoteEnum.F,
            NoteEnum.F_Sharp, NoteEnum.G, NoteEnum.A_Flat, NoteEnum.A, NoteEnum.B_Flat, NoteEnum.B
        };

        private static readonly NoteEnum[] MinorKeys =
        {
            NoteEnum.C, NoteEnum.C_Sharp, NoteEnum.D, NoteEnum.D_Sharp, NoteEnum.E, NoteEnum.F,
            NoteEnum.F_Sharp, NoteEnum.G, NoteEnum.G_Sharp, NoteEnum.A, NoteEnum.B_Flat, NoteEnum.B
        };

        // Semitones above the tonic and letter steps above the tonic's letter, one octave upwards.
        private static readonly int[] Heptatonic = { 0, 1, 2, 3, 4, 5, 6 };
        private static readonly int[] Major = { 0, 2, 4, 5, 7, 9, 11 };
        private static readonly int[] HarmonicMinor = { 0, 2, 3, 5, 7, 8, 11 };
        private static readonly int[] MelodicMinor = { 0, 2, 3, 5, 7, 9, 11 };
        private static readonly int[] NaturalMinor = { 0, 2, 3, 5, 7, 8, 10 };
        private static readonly int[] Chromatic = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
        private static readonly int[] MajorTriad = { 0, 4, 7 };
        private static readonly int[] MinorTriad = { 0, 3, 7 };
        private static readonly int[] Triad = { 0, 2, 4 };
        private static readonly int[] Seventh = { 0, 4, 7, 10 };
        private static readonly int[] SeventhLetters = { 0, 2, 4, 6 };
        private static readonly int[] MajorPentatonic = { 0, 2, 4, 7, 9 };
        private static readonly int[] MajorPentatonicLetters = { 0, 1, 2, 4, 5 };
        private static readonly int[] MinorPentatonic = { 0, 3, 5, 7, 10 };
        private static readonly int[] MinorPentatonicLetters = { 0, 2, 3, 4, 6 };

        /// <summary>
        /// The usual spelling of the key on this tonic's pitch, the one with fewer accidentals:
        /// C# gives Db major but C# minor, A# gives Bb major and Bb minor.
        /// </summary>
        public static NoteEnum GetAdjustedKey(this NoteEnum tonic, bool major)
        {
            return (major ? MajorKeys : MinorKeys)[MusicNoteExtension.ToCBasedIndex(tonic)];
        }

        /// <summary>
        /// The lowest tonic the instrument can play; a new note, so the caller may change it.
        /// </summary>
        public static SimpleNote LowestNoteOnInstrument(SimpleNote instrumentLowest, NoteEnum tonic)
        {
            return instrumentLowest.Lowest(tonic);
        }

        /// <summary>
        /// The key a scale is written in: the tonic's major or minor key; a dominant seventh is
        /// written in the key a fifth below its root (G7 in C major); a chromatic scale in C major,
        /// without signature.
        /// </summary>
        public static MusicKey GetKey(this MusicScale scale)
        {
            if (scale.Type == ScaleType.ChromaticScale)
                return new MusicKey(KeyType.Major, NoteEnum.C);
            var tonic = scale.Tonic;
            if (scale.Type == ScaleType.DominantSeventh)
                tonic = (NoteEnum)((MusicNoteExtension.ToCBasedIndex(tonic) + 5 + 3) % 12);
            var minor = scale.Type.IsMinor();
            return new MusicKey(minor ? KeyType.Minor : KeyType.Major, tonic.GetAdjustedKey(!minor));
        }

        /// <summary>
        /// The notes of the scale from start up over the octaves and back down, spelled in key.
        /// Every note is a quaver; the last tonic is a quaver too, or with longTonic a whole beat
        /// (a crotchet, dotted in 6/8). The melodic minor comes down as the natural minor; the
        /// chromatic scale goes up in sharps and down in flats. A start below instrumentLowest is
        /// moved up by octaves.
        /// </summary>
        public static List<MusicNote> NotesForScale(NoteEnum tonic, ScaleType type, SimpleNote start, OctaveType octaves,
            MusicKey key, bool longTonic, SimpleNote instrumentLowest)
        {
            var keyNotes = key?.GetNotes();
            var spelledTonic = keyNotes?.Where(n => n.EnharmonicMatch(tonic)).Cast<NoteEnum?>().FirstOrDefault() ?? tonic;
            var keyHasFlats = key != null && key.GetNonTheoreticalKey().FlatCount() > 0;

            var basePitch = start.ToCBasedIndexWithOctave();
            while (instrumentLowest != null && basePitch < instrumentLowest.ToCBasedIndexWithOctave())
                basePitch += 12;

            var up = Semitones(type, false);
            var down = Semitones(type, true);
            var letters = Letters(type);
            var count = (int)octaves + 1;

            var notes = new List<MusicNote>();
            for (var o = 0; o < count; o++)
                for (var d = 0; d < up.Length; d++)
                    notes.Add(Spell(basePitch + 12 * o + up[d], letters?[d], spelledTonic, keyHasFlats, false));
            notes.Add(Spell(basePitch + 12 * count, 0, spelledTonic, keyHasFlats, false));
            for (var o = count - 1; o >= 0; o--)
                for (var d = down.Length - 1; d >= 0; d--)
                    notes.Add(Spell(basePitch + 12 * o + down[d], letters?[d], spelledTonic, keyHasFlats, true));

            if (longTonic)
            {
                var last = notes[notes.Count - 1];
                last.Length = Length.Crotchet;
                last.IsDotted = type.TimeSigForScaleType() == TimeSig.Sig68;
            }
            return notes;
        }

        /// <summary>
        /// The scale (type, octaves, tonic and first octave) that best fits the notes played,
        /// starting on expectedStart or on one of the first three notes played (the first may be
        /// a glitch); null when nothing was played or no scale shares more than half its notes,
        /// in order, with what was played.
        /// </summary>
        public static MusicScale FindBestFitScale(IList<Digest> played, MusicNote expectedStart)
        {
            var heard = Collapse(played.Where(d => d.Note?.NoteValue != null).Select(d => d.Note));
            if (heard.Count == 0)
                return null;

            var starts = new List<SimpleNote> { expectedStart };
            starts.AddRange(played.Where(d => d.Note?.NoteValue != null).Select(d => d.Note).Take(3));

            MusicScale best = null;
            var bestScore = 0.5f;
            foreach (var start in starts)
                foreach (ScaleType type in Enum.GetValues(typeof(ScaleType)))
                    foreach (OctaveType octaves in Enum.GetValues(typeof(OctaveType)))
                    {
                        var scale = new MusicScale { Tonic = start.NoteValue.Value, Type = type, NumOctaves = octaves, StartOctave = start.Octave };
                        var notes = Collapse(NotesForScale(scale.Tonic, type, start, octaves, scale.GetKey(), false, null));
                        var score = 2f * CommonLength(heard, notes) / (heard.Count + notes.Count);
                        if (score > bestScore)
                        {
                            bestScore = score;
                            best = scale;
                        }
                    }
            return best;
        }

        /// <summary>
        /// The octave shift (nearest 0 first, up before down, at most 3) that puts every note on a
        /// string of the tuning, not an ignored one, between minFret and below maxFret as the tab
        /// charts place them; int.MaxValue when none does.
        /// </summary>
        public static int FindBestOctaveOffset(this List<MusicNote> notes, IList<SimpleNote> tuning,
            IList<SimpleNote> ignoreStrings, int minFret, int maxFret)
        {
            var strings = tuning.Where(s => ignoreStrings == null || !ignoreStrings.Any(i => i.IsMatch(s)))
                .Select(s => (int)s.ToMidiNote()).ToList();
            var pitches = notes.Where(n => n.NoteValue != null).Select(n => (int)n.ToMidiNote()).ToList();
            foreach (var offset in new[] { 0, 1, -1, 2, -2, 3, -3 })
            {
                if (pitches.All(p => strings.Any(s => s + minFret <= p + 12 * offset && (maxFret < 0 || p + 12 * offset < s + maxFret))))
                    return offset;
            }
            return int.MaxValue;
        }

        private static int[] Semitones(ScaleType type, bool descending)
        {
            switch (type)
            {
                case ScaleType.MajorScale: return Major;
                case ScaleType.MinorHarmonicScale: return HarmonicMinor;
                case ScaleType.MinorMelodicScale: return descending ? NaturalMinor : MelodicMinor;
                case ScaleType.MinorNaturalScale: return NaturalMinor;
                case ScaleType.ChromaticScale: return Chromatic;
                case ScaleType.MajorArpeggio: return MajorTriad;
                case ScaleType.MinorArpeggio: return MinorTriad;
                case ScaleType.DominantSeventh: return Seventh;
                case ScaleType.PentatonicMajor: return MajorPentatonic;
                case ScaleType.PentatonicMinor: return MinorPentatonic;
            }
            throw new ArgumentException("Unknown scale type " + type);
        }

        /// <summary>
        /// Letter steps per degree; null for the chromatic scale, which is spelled by direction.
        /// </summary>
        private static int[] Letters(ScaleType type)
        {
            switch (type)
            {
                case ScaleType.ChromaticScale: return null;
                case ScaleType.MajorArpeggio:
                case ScaleType.MinorArpeggio: return Triad;
                case ScaleType.DominantSeventh: return SeventhLetters;
                case ScaleType.PentatonicMajor: return MajorPentatonicLetters;
                case ScaleType.PentatonicMinor: return MinorPentatonicLetters;
            }
            return Heptatonic;
        }

        /// <summary>
        /// The note at pitch (semitones above C0) on the letter letterStep above the tonic's. A
        /// pitch needing a double sharp or flat there falls back to a sharp, or a flat in a flat
        /// key. The chromatic scale (no letter step) uses naturals and sharps up, naturals and
        /// flats down, the tonic as spelled.
        /// </summary>
        private static MusicNote Spell(int pitch, int? letterStep, NoteEnum tonic, bool keyHasFlats, bool descending)
        {
            var pitchClass = (pitch % 12 + 12) % 12;
            var plain = (NoteEnum)((pitchClass + 3) % 12);
            NoteEnum note;
            if (pitchClass == MusicNoteExtension.ToCBasedIndex(tonic))
                note = tonic;
            else if (letterStep == null)
                note = descending ? plain.MakeFlat() : plain;
            else
            {
                var natural = NoteEnumExtension.NoteFromFullNote((FullNote)((tonic.NoteToIndex() + letterStep.Value) % 7));
                var diff = (pitchClass - MusicNoteExtension.ToCBasedIndex(natural) + 12) % 12;
                if (diff == 0)
                    note = natural;
                else if (diff == 1)
                    note = natural.MakeNoteSharp();
                else if (diff == 11)
                    note = natural.MakeNoteFlat();
                else
                    note = keyHasFlats ? plain.MakeFlat() : plain;
            }

            var res = new MusicNote(note, 0, Length.Quaver);
            res.Octave = (pitch - res.ToCBasedIndexWithOctave()) / 12;
            return res;
        }

        private static List<int> Collapse(IEnumerable<SimpleNote> notes)
        {
            var res = new List<int>();
            foreach (var n in notes)
            {
                var p = n.ToCBasedIndexWithOctave();
                if (res.Count == 0 || res[res.Count - 1] != p)
                    res.Add(p);
            }
            return res;
        }

        // Longest common subsequence of the two pitch lists.
        private static int CommonLength(List<int> a, List<int> b)
        {
            var prev = new int[b.Count + 1];
            foreach (var x in a)
            {
                var cur = new int[b.Count + 1];
                for (var j = 0; j < b.Count; j++)
                    cur[j + 1] = x == b[j] ? prev[j] + 1 : Math.Max(prev[j + 1], cur[j]);
                prev = cur;
            }
            return prev[b.Count];
        }
    }
}
