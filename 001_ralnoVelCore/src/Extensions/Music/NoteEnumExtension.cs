/*
 * Extension methods on NoteEnum for stepping pitches by a semitone, switching a note's spelling,
 * reading its letter or accidental, comparing two notes and producing display text. Two families
 * of operations work differently: Inc, Dec, MakeFlat, MakeSharp and SemitoneFromA keep the
 * sounding pitch and may change the letter, while MakeNoteNatural, MakeNoteSharp, MakeNoteFlat,
 * PureNoteFromNote, FullNoteFromNote and NoteToIndex keep the letter and drop or replace the
 * accidental, which can change the pitch. The methods hold no state and can be called in any
 * order. A NoteEnum value outside the 21 letter-and-accidental spellings handled in the switches
 * is treated differently from method to method: Inc, Dec and PureNoteFromNote throw,
 * FullNoteFromNote and DisplayableString return null, the Make methods return it unchanged, and
 * NoteToIndex returns 6.
 */
using ralnoVel.Core.Services.AudioPitchDetection;
using ralnoVel.Core.Resources;

namespace ralnoVel.Core.Extensions.Music
{
    public static class NoteEnumExtension
    {
        /// <summary>
        /// Returns the note one semitone higher, always spelled as a natural or a sharp, so a flat
        /// input first resolves to its sharp or natural neighbour. C_Flat sounds as B, so it goes
        /// to C, and F_Flat goes to F. B_Sharp sounds as C, so it goes to C_Sharp, and E_Sharp goes
        /// to F_Sharp. Going up from G_Sharp wraps around to A, with no octave kept.
        /// </summary>
        public static NoteEnum Inc(this NoteEnum instance)
        {
            switch (instance)
            {
                case NoteEnum.A: return NoteEnum.A_Sharp;
                case NoteEnum.B_Flat:
                case NoteEnum.A_Sharp: return NoteEnum.B;
                case NoteEnum.C_Flat:
                case NoteEnum.B: return NoteEnum.C;
                case NoteEnum.B_Sharp:
                case NoteEnum.C: return NoteEnum.C_Sharp;
                case NoteEnum.C_Sharp:
                case NoteEnum.D_Flat: return NoteEnum.D;
                case NoteEnum.D: return NoteEnum.D_Sharp;
                case NoteEnum.E_Flat:
                case NoteEnum.D_Sharp: return NoteEnum.E;
                case NoteEnum.F_Flat:
                case NoteEnum.E: return NoteEnum.F;
                case NoteEnum.E_Sharp:
                case NoteEnum.F: return NoteEnum.F_Sharp;
                case NoteEnum.F_Sharp:
                case NoteEnum.G_Flat: return NoteEnum.G;
                case NoteEnum.G: return NoteEnum.G_Sharp;
                case NoteEnum.A_Flat:
                case NoteEnum.G_Sharp: return NoteEnum.A;
            }
            // Reached only for a value that none of the cases above match.
            throw new System.Exception("Inc of note failed " + instance);
        }

        /// <summary>
        /// Returns the note one semitone lower, spelled as a natural or a sharp. Enharmonic inputs
        /// land on the same result, so C and B_Sharp both give B, and C_Flat, which sounds as B,
        /// gives A_Sharp. Going down from A wraps around to G_Sharp.
        /// </summary>
        public static NoteEnum Dec(this NoteEnum instance)
        {
            switch (instance)
            {
                case NoteEnum.A: return NoteEnum.G_Sharp;
                case NoteEnum.A_Sharp:
                case NoteEnum.B_Flat: return NoteEnum.A;
                case NoteEnum.B:
                case NoteEnum.C_Flat: return NoteEnum.A_Sharp;
                case NoteEnum.C:
                case NoteEnum.B_Sharp: return NoteEnum.B;
                case NoteEnum.C_Sharp:
                case NoteEnum.D_Flat: return NoteEnum.C;
                case NoteEnum.D: return NoteEnum.C_Sharp;
                case NoteEnum.D_Sharp:
                case NoteEnum.E_Flat: return NoteEnum.D;
                case NoteEnum.E:
                case NoteEnum.F_Flat: return NoteEnum.D_Sharp;
                case NoteEnum.F:
                case NoteEnum.E_Sharp: return NoteEnum.E;
                case NoteEnum.F_Sharp:
                case NoteEnum.G_Flat: return NoteEnum.F;
                case NoteEnum.G: return NoteEnum.F_Sharp;
                case NoteEnum.G_Sharp:
                case NoteEnum.A_Flat: return NoteEnum.G;
            }
            throw new System.Exception("Dec of note failed " + instance);
        }

        /// <summary>
        /// Not an extension method. It maps each of the seven FullNote letters to the natural
        /// NoteEnum of that letter and throws for any other FullNote value.
        /// </summary>
        public static NoteEnum NoteFromFullNote(FullNote fn)
        {
            if (fn == FullNote.A)
            {
                return NoteEnum.A;
            }
            if (fn == FullNote.B)
            {
                return NoteEnum.B;
            }
            if (fn == FullNote.C)
            {
                return NoteEnum.C;
            }
            if (fn == FullNote.D)
            {
                return NoteEnum.D;
            }
            if (fn == FullNote.E)
            {
                return NoteEnum.E;
            }
            if (fn == FullNote.F)
            {
                return NoteEnum.F;
            }
            if (fn == FullNote.G)
            {
                return NoteEnum.G;
            }
            throw new System.Exception("NoteFromFullNote error " + fn);
        }

        /// <summary>
        /// Looks only at the spelling, so B_Sharp counts as sharp even though it sounds as C.
        /// </summary>
        public static bool IsSharp(this NoteEnum n)
        {
            switch (n)
            {
                case NoteEnum.B_Sharp:
                case NoteEnum.E_Sharp:
                case NoteEnum.G_Sharp:
                case NoteEnum.F_Sharp:
                case NoteEnum.D_Sharp:
                case NoteEnum.C_Sharp:
                case NoteEnum.A_Sharp:
                    return true;
            }
            return false;
        }

        public static bool IsFlat(this NoteEnum n)
        {
            switch (n)
            {
                case NoteEnum.G_Flat:
                case NoteEnum.F_Flat:
                case NoteEnum.E_Flat:
                case NoteEnum.D_Flat:
                case NoteEnum.C_Flat:
                case NoteEnum.B_Flat:
                case NoteEnum.A_Flat:
                    return true;
            }
            return false;
        }

        public static bool IsNatural(this NoteEnum n)
        {
            switch (n)
            {
                case NoteEnum.G:
                case NoteEnum.F:
                case NoteEnum.E:
                case NoteEnum.D:
                case NoteEnum.C:
                case NoteEnum.B:
                case NoteEnum.A:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the letter of the spelling, ignoring the accidental, so B_Sharp gives FullNote.B
        /// and not C. Values outside the listed spellings give null rather than throwing.
        /// </summary>
        public static FullNote? FullNoteFromNote(this NoteEnum e)
        {
            switch (e)
            {
                case NoteEnum.A_Sharp:
                case NoteEnum.A:
                case NoteEnum.A_Flat: return FullNote.A;
                case NoteEnum.B:
                case NoteEnum.B_Flat:
                case NoteEnum.B_Sharp: return FullNote.B;
                case NoteEnum.C:
                case NoteEnum.C_Sharp:
                case NoteEnum.C_Flat: return FullNote.C;
                case NoteEnum.D_Sharp:
                case NoteEnum.D:
                case NoteEnum.D_Flat: return FullNote.D;
                case NoteEnum.E:
                case NoteEnum.E_Flat:
                case NoteEnum.E_Sharp: return FullNote.E;
                case NoteEnum.F:
                case NoteEnum.F_Sharp:
                case NoteEnum.F_Flat: return FullNote.F;
                case NoteEnum.G:
                case NoteEnum.G_Sharp:
                case NoteEnum.G_Flat: return FullNote.G;
            }
            return null;
        }

        /// <summary>
        /// Respells a sharp as the flat that sounds the same, such as C_Sharp becoming D_Flat.
        /// B_Sharp and E_Sharp become the naturals C and F because the next letter is a half step
        /// above. Naturals and flats come back unchanged.
        /// </summary>
        public static NoteEnum MakeFlat(this NoteEnum n)
        {
            switch (n)
            {
                case NoteEnum.A_Sharp: n = NoteEnum.B_Flat; break;
                case NoteEnum.B_Sharp: n = NoteEnum.C; break;
                case NoteEnum.C_Sharp: n = NoteEnum.D_Flat; break;
                case NoteEnum.D_Sharp: n = NoteEnum.E_Flat; break;
                case NoteEnum.E_Sharp: n = NoteEnum.F; break;
                case NoteEnum.F_Sharp: n = NoteEnum.G_Flat; break;
                case NoteEnum.G_Sharp: n = NoteEnum.A_Flat; break;
            }
            return n;
        }

        /// <summary>
        /// The mirror of MakeFlat: flats become the matching sharp, and C_Flat and F_Flat become
        /// the naturals B and E. Naturals and sharps come back unchanged.
        /// </summary>
        public static NoteEnum MakeSharp(this NoteEnum n)
        {
            switch (n)
            {
                case NoteEnum.A_Flat: n = NoteEnum.G_Sharp; break;
                case NoteEnum.B_Flat: n = NoteEnum.A_Sharp; break;
                case NoteEnum.C_Flat: n = NoteEnum.B; break;
                case NoteEnum.D_Flat: n = NoteEnum.C_Sharp; break;
                case NoteEnum.E_Flat: n = NoteEnum.D_Sharp; break;
                case NoteEnum.F_Flat: n = NoteEnum.E; break;
                case NoteEnum.G_Flat: n = NoteEnum.F_Sharp; break;
            }
            return n;
        }

        /// <summary>
        /// Removes the accidental but keeps the letter, so the pitch can move: B_Sharp becomes B,
        /// not its enharmonic C. Unlike PureNoteFromNote, any value outside the listed spellings is
        /// returned as given instead of throwing.
        /// </summary>
        public static NoteEnum MakeNoteNatural(this NoteEnum n)
        {
            switch (n)
            {
                case NoteEnum.A_Sharp:
                case NoteEnum.A_Flat: n = NoteEnum.A; break;
                case NoteEnum.B_Flat:
                case NoteEnum.B_Sharp: n = NoteEnum.B; break;
                case NoteEnum.C_Sharp:
                case NoteEnum.C_Flat: n = NoteEnum.C; break;
                case NoteEnum.D_Sharp:
                case NoteEnum.D_Flat: n = NoteEnum.D; break;
                case NoteEnum.E_Flat:
                case NoteEnum.E_Sharp: n = NoteEnum.E; break;
                case NoteEnum.F_Sharp:
                case NoteEnum.F_Flat: n = NoteEnum.F; break;
                case NoteEnum.G_Sharp:
                case NoteEnum.G_Flat: n = NoteEnum.G; break;
            }
            return n;
        }

        /// <summary>
        /// Gives the sharp of the same letter whatever the current accidental, so A_Flat becomes
        /// A_Sharp, two semitones higher. Sharps and any unlisted value come back unchanged.
        /// </summary>
        public static NoteEnum MakeNoteSharp(this NoteEnum n)
        {
            switch (n)
            {
                case NoteEnum.A:
                case NoteEnum.A_Flat: n = NoteEnum.A_Sharp; break;
                case NoteEnum.B:
                case NoteEnum.B_Flat: n = NoteEnum.B_Sharp; break;
                case NoteEnum.C:
                case NoteEnum.C_Flat: n = NoteEnum.C_Sharp; break;
                case NoteEnum.D:
                case NoteEnum.D_Flat: n = NoteEnum.D_Sharp; break;
                case NoteEnum.E:
                case NoteEnum.E_Flat: n = NoteEnum.E_Sharp; break;
                case NoteEnum.F:
                case NoteEnum.F_Flat: n = NoteEnum.F_Sharp; break;
                case NoteEnum.G:
                case NoteEnum.G_Flat: n = NoteEnum.G_Sharp; break;
            }
            return n;
        }
        /// <summary>
        /// Gives the flat of the same letter whatever the current accidental, so A_Sharp becomes
        /// A_Flat. Flats and any unlisted value come back unchanged.
        /// </summary>
        public static NoteEnum MakeNoteFlat(this NoteEnum n)
        {
            switch (n)
            {
                case NoteEnum.A:
                case NoteEnum.A_Sharp: n = NoteEnum.A_Flat; break;
                case NoteEnum.B:
                case NoteEnum.B_Sharp: n = NoteEnum.B_Flat; break;
                case NoteEnum.C:
                case NoteEnum.C_Sharp: n = NoteEnum.C_Flat; break;
                case NoteEnum.D:
                case NoteEnum.D_Sharp: n = NoteEnum.D_Flat; break;
                case NoteEnum.E:
                case NoteEnum.E_Sharp: n = NoteEnum.E_Flat; break;
                case NoteEnum.F:
                case NoteEnum.F_Sharp: n = NoteEnum.F_Flat; break;
                case NoteEnum.G:
                case NoteEnum.G_Sharp: n = NoteEnum.G_Flat; break;
            }
            return n;
        }

        /// <summary>
        /// True when both notes share a letter and an accidental type. Each letter has only one
        /// sharp and one flat spelling, so for the 21 listed spellings this is the same as a == b,
        /// and enharmonic pairs such as A_Sharp and B_Flat do not match.
        /// </summary>
        public static bool MatchesIncidental(this NoteEnum a, NoteEnum b)
        {
            if (a.MakeNoteNatural() == b.MakeNoteNatural())
            {
                // If neither note is sharp, flat or natural, all three checks fail and the result
                // is false even when a equals b.
                if (a.IsSharp() && b.IsSharp()) { return true; }
                if (a.IsFlat() && b.IsFlat()) { return true; }
                if (a.IsNatural() && b.IsNatural()) { return true; }
            }
            return false;
        }

        /// <summary>
        /// True when both notes sound the same in any spelling, so A_Sharp matches B_Flat and
        /// B_Sharp matches C.
        /// </summary>
        public static bool EnharmonicMatch(this NoteEnum a, NoteEnum b)
        {
            // Each side goes through SemitoneFromA, so two notes match whenever their semitone
            // counts are equal, whatever their letters.
            return a.SemitoneFromA() == b.SemitoneFromA();
        }

        /// <summary>
        /// Semitones above A (0 to 11); spelling variants go through NoteEnumEnharmonic.
        /// </summary>
        internal static int SemitoneFromA(this NoteEnum n)
        {
            // A value whose integer is below 12 is used directly as the semitone count. Any other
            // value is looked up by its name in NoteEnumEnharmonic, and that member's integer is
            // returned. Enum.Parse throws ArgumentException when NoteEnumEnharmonic has no member
            // with that name.
            return (int)n < 12 ? (int)n : (int)System.Enum.Parse<NoteEnumEnharmonic>(n.ToString());
        }

        /// <summary>
        /// Gives the letter's position counting from A, ignoring the accidental: A is 0, B is 1,
        /// through G at 6. For example, C_Flat gives 2 even though it sounds as B.
        /// </summary>
        public static int NoteToIndex(this NoteEnum n)
        {
            switch (n)
            {
                case NoteEnum.A:
                case NoteEnum.A_Sharp:
                case NoteEnum.A_Flat: return 0;
                case NoteEnum.B:
                case NoteEnum.B_Flat:
                case NoteEnum.B_Sharp: return 1;
                case NoteEnum.C:
                case NoteEnum.C_Sharp:
                case NoteEnum.C_Flat: return 2;
                case NoteEnum.D:
                case NoteEnum.D_Sharp:
                case NoteEnum.D_Flat: return 3;
                case NoteEnum.E:
                case NoteEnum.E_Flat:
                case NoteEnum.E_Sharp: return 4;
                case NoteEnum.F:
                case NoteEnum.F_Sharp:
                case NoteEnum.F_Flat: return 5;
                case NoteEnum.G:
                case NoteEnum.G_Sharp:
                case NoteEnum.G_Flat: return 6;
            }
            // A value that matches none of the cases also gives 6, so it cannot be told apart from
            // a G spelling.
            return 6;
        }

        /// <summary>
        /// Same letter mapping as MakeNoteNatural, so B_Sharp gives B, but a value outside the
        /// listed spellings throws here instead of coming back unchanged.
        /// </summary>
        public static NoteEnum PureNoteFromNote(this NoteEnum e)
        {
            switch (e)
            {
                case NoteEnum.A_Sharp:
                case NoteEnum.A:
                case NoteEnum.A_Flat: return NoteEnum.A;
                case NoteEnum.B:
                case NoteEnum.B_Flat:
                case NoteEnum.B_Sharp: return NoteEnum.B;
                case NoteEnum.C:
                case NoteEnum.C_Sharp:
                case NoteEnum.C_Flat: return NoteEnum.C;
                case NoteEnum.D_Sharp:
                case NoteEnum.D:
                case NoteEnum.D_Flat: return NoteEnum.D;
                case NoteEnum.E:
                case NoteEnum.E_Flat:
                case NoteEnum.E_Sharp: return NoteEnum.E;
                case NoteEnum.F:
                case NoteEnum.F_Sharp:
                case NoteEnum.F_Flat: return NoteEnum.F;
                case NoteEnum.G:
                case NoteEnum.G_Sharp:
                case NoteEnum.G_Flat: return NoteEnum.G;
            }
            throw new System.Exception("PureNoteFromNote " + e);
        }

        /// <summary>
        /// Same text as DisplayableString, including null for an unlisted value.
        /// </summary>
        public static string ToShortString(this NoteEnum note) => note.DisplayableString();

        /// <summary>
        /// Each spelling returns its own CoreStrings resource, so the text follows whatever those
        /// resources hold for the current culture. Any other value returns null, so callers that
        /// pass an unlisted value must handle a null string.
        /// </summary>
        public static string DisplayableString(this NoteEnum note)
        {
            if (note == NoteEnum.A)
            {
                return CoreStrings.NoteA;
            }
            if (note == NoteEnum.A_Sharp)
            {
                return CoreStrings.NoteASharp;
            }
            if (note == NoteEnum.A_Flat)
            {
                return CoreStrings.NoteAFlat;
            }
            if (note == NoteEnum.B)
            {
                return CoreStrings.NoteB;
            }
            if (note == NoteEnum.B_Flat)
            {
                return CoreStrings.NoteBFlat;
            }
            if (note == NoteEnum.B_Sharp)
            {
                return CoreStrings.NoteBSharp;
            }
            if (note == NoteEnum.C)
            {
                return CoreStrings.NoteC;
            }
            if (note == NoteEnum.C_Sharp)
            {
                return CoreStrings.NoteCSharp;
            }
            if (note == NoteEnum.C_Flat)
            {
                return CoreStrings.NoteCFlat;
            }
            if (note == NoteEnum.D)
            {
                return CoreStrings.NoteD;
            }
            if (note == NoteEnum.D_Sharp)
            {
                return CoreStrings.NoteDSharp;
            }
            if (note == NoteEnum.D_Flat)
            {
                return CoreStrings.NoteDFlat;
            }
            if (note == NoteEnum.E)
            {
                return CoreStrings.NoteE;
            }
            if (note == NoteEnum.E_Flat)
            {
                return CoreStrings.NoteEFlat;
            }
            if (note == NoteEnum.E_Sharp)
            {
                return CoreStrings.NoteESharp;
            }
            if (note == NoteEnum.F)
            {
                return CoreStrings.NoteF;
            }
            if (note == NoteEnum.F_Sharp)
            {
                return CoreStrings.NoteFSharp;
            }
            if (note == NoteEnum.F_Flat)
            {
                return CoreStrings.NoteFFlat;
            }
            if (note == NoteEnum.G)
            {
                return CoreStrings.NoteG;
            }
            if (note == NoteEnum.G_Sharp)
            {
                return CoreStrings.NoteGSharp;
            }
            if (note == NoteEnum.G_Flat)
            {
                return CoreStrings.NoteGFlat;
            }
            return null;
        }
    }
}
