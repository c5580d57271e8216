/*
 * Stores one Test Me result: user, instrument, syllabus and scale, when it happened, the tempo,
 * and the separate and total scores.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace ScaleTrainer.Database
{
    public class TestMeRecord
    {
        public TestMeRecord()
        {
            
        }

        [PrimaryKey,AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// The ForeignKey links results to UserPrefs rows for SQLiteNetExtensions relationships.
        /// </summary>
        [ForeignKey(typeof(UserPrefs))]
        public int UserId { get; set; }

        public int InstrumentId { get; set; }

        public int SyllabusId { get; set; }

        public int ScaleId { get; set; }

        /// <summary>
        /// Kept as a long, so SQLite stores a plain integer rather than a date type.
        /// </summary>
        public long Date { get; set; }

        public int NotesOutOfKey { get; set; }
        
        public int ScoreCorrectNotes { get; set; }
        
        public int ScoreIntonation { get; set; }

        /// <summary>
        /// Rhythm is the only score held as a fraction; the others are whole numbers.
        /// </summary>
        public float ScoreRhythm { get; set; }

        public int ScoreTotal { get; set; }

        public int BeatsPerMin { get; set; }
    }
}
