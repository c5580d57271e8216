/*
 * Per-user, per-instrument preferences: the selected scale and which of score, tab, fingerboard
 * and keyboard views to show.
 */
using SQLite;

namespace ScaleTrainer.Database
{
    public class UserInstrumentPrefs
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int UserId { get; set; }

        public int InstrumentId { get; set; }

        public int ScaleId { get; set; }

        public bool ShowScore { get; set; }
        
        public bool ShowTab { get; set; }

        public bool ShowFingerboard { get; set; }

        public bool ShowKeyboard { get; set; }
    }
}
