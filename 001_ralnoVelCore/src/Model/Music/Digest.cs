using System.Collections.Generic;
using System.Linq;
using ralnoVel.Core.Services.AudioPitchDetection;

namespace ralnoVel.Core.Model.Music
{
    /// <summary>
    /// A run of readings of one note (or of silence), starting at reading Index.
    /// </summary>
    public class Digest
    {
        private float? _avgCloseness;

        public DetectedNote Note { get; set; }

        public int Index { get; set; }

        public int DigestCount { get; set; }

        public List<float?> ClosenessList { get; } = new List<float?>();

        public int MiddleTick => Index + DigestCount / 2;

        /// <summary>
        /// Mean closeness of the readings (100 = in tune), fixed by FinaliseCloseness; 0 when no
        /// reading had a pitch.
        /// </summary>
        public float AvgCloseness => _avgCloseness ?? Average();

        public void FinaliseCloseness()
        {
            _avgCloseness = Average();
        }

        /// <summary>
        /// Same pitch and octave in any spelling; silence matches silence.
        /// </summary>
        public bool MatchesNote(SimpleNote note)
        {
            return Note.IsMatch(note);
        }

        private float Average()
        {
            var values = ClosenessList.Where(c => c.HasValue).ToList();
            return values.Count == 0 ? 0 : values.Average(c => c.Value);
        }
    }
}
