using ralnoVel.Core.Services.AudioPitchDetection;
using Xamarin.Forms;

namespace ralnoVel.Core.Model.Music
{
    /// <summary>
    /// A copy of a note with the colour it is drawn in.
    /// </summary>
    public class ColoredNote : MusicNote
    {
        public ColoredNote(MusicNote note, Color color) : base(note.NoteValue, note.Octave, note.Length)
        {
            IsDotted = note.IsDotted;
            NoteColor = color;
        }

        public Color NoteColor { get; set; }
    }
}
