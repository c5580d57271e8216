using System;
using ralnoVel.Core.Extensions.Music;

namespace ralnoVel.Core.Services.AudioPitchDetection
{
    public class SimpleNote
    {
        public SimpleNote()
        {
        }

        public SimpleNote(NoteEnum? e, int octave)
        {
            NoteValue = e;
            Octave = octave;
        }

        public NoteEnum? NoteValue { get; set; }

        public int Octave { get; set; }

        /// <summary>
        /// Counts semitones of the sounding pitch from C in octave 1, whatever the spelling; a null
        /// note gives 0.
        /// </summary>
        public int Index()
        {
            if (NoteValue == null)
                return 0;

            int res = NoteValue.Value.SemitoneFromA() - 3;
            if (res < 0)
            {
                res += 12;
            }

            // Each octave above 1 adds 12; octave 0 gives negative indices.
            res += 12 * (Octave - 1);

            return res;
        }

        /// <summary>
        /// Compares copies so neither note's spelling is changed by the normalising.
        /// </summary>
        public bool IsLowerThan(SimpleNote other)
        {
            SimpleNote o1 = MusicNoteExtension.Copy(this).Normalize();

            SimpleNote o2 = MusicNoteExtension.Copy(other).Normalize();

            return o1.ToCBasedIndexWithOctave() < o2.ToCBasedIndexWithOctave();
        }

        public override string ToString()
        {
            return "SimpleNote " + this.NoteValue + " " + Octave;
        }

        /// <summary>
        /// Rewrites flats and odd sharps in place to one spelling per pitch class; Cb and B# move
        /// their octave number to the one of B and C (Cb4 becomes B3, B#3 becomes C4).
        /// </summary>
        public SimpleNote Normalize()
        {

            switch (NoteValue)
            {
                case NoteEnum.B_Flat:
                    NoteValue = NoteEnum.A_Sharp;
                    break;
                case NoteEnum.E_Flat:
                    NoteValue = NoteEnum.D_Sharp;
                    break;
                case NoteEnum.A_Flat:
                    NoteValue = NoteEnum.G_Sharp;
                    break;
                case NoteEnum.D_Flat:
                    NoteValue = NoteEnum.C_Sharp;
                    break;
                case NoteEnum.G_Flat:
                    NoteValue = NoteEnum.F_Sharp;
                    break;
                case NoteEnum.C_Flat:
                    NoteValue = NoteEnum.B;
                    Octave--;
                    break;
                case NoteEnum.E_Sharp:
                    NoteValue = NoteEnum.F;
                    break;
                case NoteEnum.B_Sharp:
                    NoteValue = NoteEnum.C;
                    Octave++;
                    break;
                case NoteEnum.F_Flat:
                    NoteValue = NoteEnum.E;
                    break;
            }

            return this;
        }
    }
}
