namespace ralnoVel.Core.Enums.Music
{
    /// <summary>
    /// The number of octaves when reading from the bass clef
    /// to the treble clef
    /// </summary>
    public enum OctaveType
    {
        /// <summary>
        /// Example: Octave2 means the range spans two octaves.
        /// </summary>
        Octave1,
        Octave2,
        Octave3
    }
}
