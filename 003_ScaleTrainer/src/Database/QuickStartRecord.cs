/*
 * SQLite row that remembers a user's quick-start choice per instrument: tonic note, scale id and
 * type, octave span and start octave.
 */
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using SQLite;

namespace ScaleTrainer.Database
{
    public class QuickStartRecord
    {
        /// <summary>
        /// Auto-incremented, so the database assigns the key on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int UserId { get; set; }

        public int InstrumentId { get; set; }

        public NoteEnum Note { get; set; }

        public int ScaleId { get; set; }

        public ScaleType ScaleType { get; set; }

        public OctaveType OctaveType { get; set; }

        public OctaveStart OctaveStart { get; set; }
    }
}
