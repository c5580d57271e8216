using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Services.AudioPitchDetection;

namespace ralnoVel.Core.Model.Music
{
    /// <summary>
    /// A scale to play: tonic, type, number of octaves and the octave of its first note. Plain
    /// properties, so a derived class can be stored as a table.
    /// </summary>
    public class MusicScale
    {
        public NoteEnum Tonic { get; set; }

        public ScaleType Type { get; set; }

        public OctaveType NumOctaves { get; set; }

        public int StartOctave { get; set; }
    }
}
