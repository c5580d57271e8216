using System;

namespace ralnoVel.Core.Services.AudioPitchDetection
{
    /// <summary>
    /// Equal temperament with A4 = 440 Hz.
    /// </summary>
    public static class NotePitchMap
    {
        /// <summary>
        /// Half a semitone below E1, the lowest string of any instrument here; lower readings are
        /// no note.
        /// </summary>
        public const double PITCH_LOW_LIMIT = 40;

        private const double A4 = 440;
        private const int A4_INDEX = 4 * 12 + 9;

        /// <summary>
        /// Frequency in Hz of the note cBasedIndex (C = 0 to B = 11) in the given octave.
        /// </summary>
        public static float PitchForNote(int cBasedIndex, int octave)
        {
            return (float)(A4 * Math.Pow(2, (octave * 12 + cBasedIndex - A4_INDEX) / 12.0));
        }

        /// <summary>
        /// The nearest note to pitchHz, spelled as a natural or sharp, with its Closeness; a
        /// reading within allowableAccuracyPc percent of the note counts as exactly in tune.
        /// Pitches at or below PITCH_LOW_LIMIT give an empty note.
        /// </summary>
        public static DetectedNote GetPitchNote(double pitchHz, float allowableAccuracyPc)
        {
            var note = new DetectedNote();
            if (pitchHz <= PITCH_LOW_LIMIT)
                return note;

            int index = (int)Math.Round(A4_INDEX + 12 * Math.Log(pitchHz / A4, 2));
            var nearest = MusicNoteExtension.FromCBasedIndexWithOctave(index);
            note.NoteValue = nearest.NoteValue;
            note.Octave = nearest.Octave;

            var closeness = (float)(pitchHz / PitchForNote(index % 12, index / 12) * 100);
            note.Closeness = Math.Abs(closeness - 100) <= allowableAccuracyPc ? 100 : closeness;
            return note;
        }
    }
}
