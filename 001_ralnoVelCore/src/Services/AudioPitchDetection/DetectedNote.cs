namespace ralnoVel.Core.Services.AudioPitchDetection
{
    /// <summary>
    /// One pitch reading. Made with no arguments it is silence: no note, no closeness.
    /// </summary>
    public class DetectedNote : MusicNote
    {
        public DetectedNote() : base(null, 0)
        {
        }

        public double? Volume { get; set; }

        /// <summary>
        /// Measured frequency in Hz.
        /// </summary>
        public double Pitch { get; set; }

        public int Id { get; set; }

        /// <summary>
        /// Measured frequency as a percent of the note's in-tune frequency: 100 is in tune, lower
        /// is flat, higher is sharp.
        /// </summary>
        public float? Closeness { get; set; }
    }
}
