using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using Xamarin.Forms;

namespace ralnoVel.Core.Model.Music
{
    /// <summary>
    /// An expected note of a test with what was heard for it: its state, colour and the ticks
    /// (digest readings) where it was played.
    /// </summary>
    public class TimedNote : ColoredNote
    {
        public TimedNote(MusicNote note, Color color) : base(note, color)
        {
        }

        public NoteState State { get; set; }

        public int StartTick { get; set; }

        public int MiddleTick { get; set; }

        public int EndTick { get; set; }

        public int RhythmLength { get; set; }

        public int ExpectedMiddleToNextMiddle { get; set; }

        public int ExpectedTickLength { get; set; }
    }
}
