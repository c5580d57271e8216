using System;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Services.AudioPitchDetection;

namespace ralnoVel.Core.Model.Music
{
    /// <summary>
    /// A key (tonic and major or minor) and its key signature; a minor key has the signature of
    /// its relative major.
    /// </summary>
    public class MusicKey
    {
        /// <summary>
        /// The order in which sharps are added to a key signature.
        /// </summary>
        public static NoteEnum[] Sharps =
        {
            NoteEnum.F_Sharp, NoteEnum.C_Sharp, NoteEnum.G_Sharp, NoteEnum.D_Sharp, NoteEnum.A_Sharp,
            NoteEnum.E_Sharp, NoteEnum.B_Sharp
        };

        /// <summary>
        /// The order in which flats are added to a key signature.
        /// </summary>
        public static NoteEnum[] Flats =
        {
            NoteEnum.B_Flat, NoteEnum.E_Flat, NoteEnum.A_Flat, NoteEnum.D_Flat, NoteEnum.G_Flat,
            NoteEnum.C_Flat, NoteEnum.F_Flat
        };

        // Steps round the circle of fifths from C for the letters A to G.
        private static readonly int[] LetterFifths = { 3, 5, 0, 2, 4, -1, 1 };

        public MusicKey()
        {
        }

        public MusicKey(KeyType type, NoteEnum note)
        {
            Type = type;
            Note = note;
        }

        public NoteEnum Note { get; set; }

        public KeyType Type { get; set; }

        /// <summary>
        /// Sharps in the signature; more than 7 for a theoretical key such as G# major.
        /// </summary>
        public int SharpCount()
        {
            return Math.Max(0, Fifths());
        }

        /// <summary>
        /// Flats in the signature; more than 7 for a theoretical key such as Fb major.
        /// </summary>
        public int FlatCount()
        {
            return Math.Max(0, -Fifths());
        }

        /// <summary>
        /// A key needing more than 7 sharps or flats is respelled as its enharmonic key, e.g. G#
        /// major as Ab major; other keys come back unchanged.
        /// </summary>
        public MusicKey GetNonTheoreticalKey()
        {
            var fifths = Fifths();
            if (fifths > 7)
                return new MusicKey(Type, Note.MakeFlat());
            if (fifths < -7)
                return new MusicKey(Type, Note.MakeSharp());
            return new MusicKey(Type, Note);
        }

        /// <summary>
        /// The seven letters A to G (indexed by NoteToIndex) spelled as the signature of the key,
        /// or of its non-theoretical form, makes them.
        /// </summary>
        public NoteEnum[] GetNotes()
        {
            var key = GetNonTheoreticalKey();
            var notes = new NoteEnum[7];
            for (var i = 0; i < 7; i++)
            {
                var natural = NoteEnumExtension.NoteFromFullNote((FullNote)i);
                if (Array.FindIndex(Sharps, s => s.PureNoteFromNote() == natural) < key.SharpCount())
                    natural = natural.MakeNoteSharp();
                else if (Array.FindIndex(Flats, f => f.PureNoteFromNote() == natural) < key.FlatCount())
                    natural = natural.MakeNoteFlat();
                notes[i] = natural;
            }
            return notes;
        }

        public override string ToString()
        {
            return Note.DisplayableString() + " " + Type;
        }

        private int Fifths()
        {
            var fifths = LetterFifths[Note.NoteToIndex()];
            if (Note.IsSharp())
                fifths += 7;
            if (Note.IsFlat())
                fifths -= 7;
            return Type == KeyType.Minor ? fifths - 3 : fifths;
        }
    }
}
