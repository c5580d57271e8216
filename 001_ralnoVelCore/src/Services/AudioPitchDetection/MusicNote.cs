namespace ralnoVel.Core.Services.AudioPitchDetection
{
    public class MusicNote : SimpleNote
    {
        public MusicNote(NoteEnum? e, int octave, Length? len = null) : base(e, octave)
        {
            NoteValue = e;
            Octave = octave;
            // A null length falls back to Quaver, so Length is never null after construction.
            Length = len == null ? AudioPitchDetection.Length.Quaver : len;
        }

        public Length? Length { get; set; }

        public bool IsDotted { get; set; }

        public override string ToString()
        {
            return "MusicNote " + NoteValue + " " + Octave;
        }
    }
}
