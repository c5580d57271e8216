/*
 * SQLite user row with a name, an instrument id and the current syllabus id. Preserve with
 * AllMembers keeps its properties from being stripped by the linker when the type is used.
 */
using SQLite;
using Xamarin.Forms.Internals;

namespace ScaleTrainer.Database
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true, Conditional = true)]
    public class UserPrefs
    {
        [PrimaryKey,AutoIncrement]
        public int Id { get; set; }
        
        public string Username { get; set; }
        
        public int Instrument { get; set; }

        public int CurrentSyllabusId { get; set; }
    }
}
