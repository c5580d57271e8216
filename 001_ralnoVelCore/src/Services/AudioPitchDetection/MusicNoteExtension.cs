using System.Collections.Generic;
using ralnoVel.Core.Extensions.Music;

namespace ralnoVel.Core.Services.AudioPitchDetection
{
    public static class MusicNoteExtension
    {
        public static SimpleNote Copy(this SimpleNote n)
        {
            return new SimpleNote(n.NoteValue, n.Octave);
        }

        /// <summary>
        /// A new note the given number of semitones higher (lower when negative), spelled as a
        /// natural or a sharp like NoteEnum.Inc; the octave carries over at C.
        /// </summary>
        public static SimpleNote Inc(this SimpleNote n, int semitones = 1)
        {
            return FromCBasedIndexWithOctave(n.ToCBasedIndexWithOctave() + semitones);
        }

        /// <summary>
        /// Same pitch, whatever the spelling (A#4 matches Bb4). Two empty notes match.
        /// </summary>
        public static bool IsMatch(this SimpleNote a, SimpleNote b)
        {
            if (a.NoteValue == null || b.NoteValue == null)
                return a.NoteValue == b.NoteValue;
            return a.ToCBasedIndexWithOctave() == b.ToCBasedIndexWithOctave();
        }

        /// <summary>
        /// The lowest note spelled as note that is not below instrumentLowest.
        /// </summary>
        public static SimpleNote Lowest(this SimpleNote instrumentLowest, NoteEnum note)
        {
            var res = new SimpleNote(note, instrumentLowest.Octave - 1);
            while (res.ToCBasedIndexWithOctave() < instrumentLowest.ToCBasedIndexWithOctave())
                res.Octave++;
            return res;
        }

        /// <summary>
        /// Pitch class from C = 0 to B = 11; B# gives 0 and Cb gives 11.
        /// </summary>
        public static int ToCBasedIndex(this SimpleNote n)
        {
            return ToCBasedIndex(n.NoteValue.Value);
        }

        internal static int ToCBasedIndex(NoteEnum n)
        {
            return (n.SemitoneFromA() + 9) % 12;
        }

        /// <summary>
        /// Semitones above C0 (C4 = 48). The octave number belongs to the letter, so B#3 is C4 and
        /// Cb4 is B3.
        /// </summary>
        public static int ToCBasedIndexWithOctave(this SimpleNote n)
        {
            var v = n.NoteValue.Value;
            var acc = v.IsSharp() ? 1 : v.IsFlat() ? -1 : 0;
            return 12 * n.Octave + ToCBasedIndex(v.PureNoteFromNote()) + acc;
        }

        internal static SimpleNote FromCBasedIndexWithOctave(int index)
        {
            var octave = index >= 0 ? index / 12 : (index - 11) / 12;
            return new SimpleNote((NoteEnum)((index - 12 * octave + 3) % 12), octave);
        }

        /// <summary>
        /// MIDI note number, C4 (middle C) = 60.
        /// </summary>
        public static byte ToMidiNote(this SimpleNote n)
        {
            return (byte)(n.ToCBasedIndexWithOctave() + 12);
        }

        public static bool IsSharp(this MusicNote n)
        {
            return n.NoteValue != null && NoteEnumExtension.IsSharp(n.NoteValue.Value);
        }

        public static bool IsFlat(this MusicNote n)
        {
            return n.NoteValue != null && NoteEnumExtension.IsFlat(n.NoteValue.Value);
        }

        public static bool IsNatural(this MusicNote n)
        {
            return n.NoteValue != null && NoteEnumExtension.IsNatural(n.NoteValue.Value);
        }

        /// <summary>
        /// Flags on the stem: one for a quaver, two for a semiquaver, three for a demisemiquaver.
        /// </summary>
        public static int Fins(this MusicNote n)
        {
            switch (n.Length)
            {
                case AudioPitchDetection.Length.Quaver: return 1;
                case AudioPitchDetection.Length.SemiQuaver: return 2;
                case AudioPitchDetection.Length.DemiSemiQuaver: return 3;
            }
            return 0;
        }

        /// <summary>
        /// Picks the string on which the note lands at the lowest fret, below the MaxTabFret fret,
        /// skipping strings matched by ignoreStrings, and returns the string index or -1. The fret
        /// goes to index. Example: a note at MIDI 45 on strings tuned 40 and 45 with minFret 0 picks
        /// the second string, fret 0.
        /// </summary>
        public static int StringNumber(this SimpleNote sn, out int index, IList<SimpleNote> stringNotes, IList<SimpleNote> ignoreStrings, int minFret, int MaxTabFret, int octaveOffset=0)
        {
            index = -1;
            int midi = sn.ToMidiNote() + (octaveOffset * 12);
            int bestIndex = -1;
            int distance = int.MaxValue;
            for (int i = 0; i < stringNotes.Count; i++)
            {
                if (ignoreStrings != null)
                {
                    bool contains = false;
                    foreach (var check in ignoreStrings)
                    {
                        if (check.IsMatch(stringNotes[i]))
                        {
                            contains = true;
                            break;
                        }
                    }
                    if (contains)
                    {
                        continue;
                    }
                }
                var str = stringNotes[i];
                var maxFretNote = str.Copy().Inc(MaxTabFret);
                var max = maxFretNote.ToMidiNote();
                var midiNote = str.ToMidiNote();
                // The note must be at or above minFret on this string and strictly below the
                // MaxTabFret note, so the top fret itself is never chosen. Ties keep the earlier
                // string.
                if (midiNote+minFret <= midi && distance > midi - midiNote && midi < max)
                {
                    bestIndex = i;
                    distance = midi - midiNote;
                }
            }
            if (bestIndex >= 0)
            {
                index = distance;
            }
            return bestIndex;
        }
    }
}
