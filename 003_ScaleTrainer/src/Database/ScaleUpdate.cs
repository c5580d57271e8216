using SQLite;

namespace ScaleTrainer.Database
{
    /// <summary>
    /// Per-user, per-instrument adjustment for one scale.
    /// </summary>
    public class ScaleUpdate
    {
        [PrimaryKey,AutoIncrement]
        public int Id { get; set; }

        public int UserId { get; set; }

        public int ScaleId { get; set; }

        public int InstrumentId { get; set; }

        // Offset adjustment for octave
        public int OctaveOffset { get; set; }

        // Minimum fret (for detecting the fret instead of the note)
        public int MinFret { get; set; }

    }
}
