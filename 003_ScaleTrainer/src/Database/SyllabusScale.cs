/*
 * One scale inside a syllabus. It extends MusicScale with a stored octave start, octave count,
 * slurring and time signature, and links back to its Syllabus through SyllabusId.
 */
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Model.Music;
using ScaleTrainer.Database.Extensions;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace ScaleTrainer.Database
{
    [Preserve]
    public class SyllabusScale : MusicScale
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [ForeignKey(typeof(Syllabus))]
        public int SyllabusId { get; set; }

        public OctaveStart OctaveStart { get; set; }

        public int OctaveNumber { get; set; }

        public bool Slurred { get; set; }

        public TimeSig TimeSig { get; set; }

        /// <summary>
        /// Ignore keeps these computed strings out of the table; they are rebuilt from the stored
        /// fields each time they are read.
        /// </summary>
        [Ignore]
        public string Summary => SyllabusScaleExtensions.Summary(this);
        
        [Ignore]
        public string ListSummary => SyllabusScaleExtensions.ListSummary(this);
    }
}
