/*
 * Named syllabus stored in SQLite, holding its scales as child rows and the number of scales each
 * test uses.
 */
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace ScaleTrainer.Database
{
    public class Syllabus
    {
        public Syllabus()
        {
            // Starts as an empty list, so scales can be added before the first save.
            Scales = new List<SyllabusScale>();
        }

        [PrimaryKey,AutoIncrement]
        public virtual int Id {get;set;}

        public string Name { get; set; }

        /// <summary>
        /// With CascadeOperation.All, SQLiteNetExtensions reads, inserts and deletes the child
        /// SyllabusScale rows together with the syllabus.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<SyllabusScale> Scales { get; set; }

        public int NumberPerTest { get; set; }
    }
}
