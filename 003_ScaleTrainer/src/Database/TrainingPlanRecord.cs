/*
 * Weekly training schedule row: seven day flags, a local hour and minute, and an enabled flag. It
 * also exposes a computed summary, a validity check and next-due text. NextOccurrance gets the due
 * time from TrainingPlanRecordExtensions and formats it with resource strings.
 */
using System;
using ScaleTrainer.Database.Extensions;
using ScaleTrainer.Extensions;
using ScaleTrainer.Resources;
using SQLite;

namespace ScaleTrainer.Database
{
    public class TrainingPlanRecord
    {
        /// <summary>
        /// New plans are enabled at 12:00 with no days chosen, so IsValid stays false until a day
        /// is set.
        /// </summary>
        public TrainingPlanRecord()
        {
            Hour = 12;
            Min = 0;
            Enabled = true;
        }

        [PrimaryKey,AutoIncrement]
        public virtual int Id { get; set; }

        public bool Mon { get; set; }

        public bool Tue { get; set; }

        public bool Wed { get; set; }

        public bool Thu { get; set; }

        public bool Fri { get; set; }

        public bool Sat { get; set; }

        public bool Sun { get; set; }

        public int Hour { get; set; }

        public int Min { get; set; }

        public bool Enabled { get; set; }

        [Ignore]
        public string Summary => TrainingPlanExtensions.Summary(this);

        /// <summary>
        /// A plan needs at least one day; the hour and minute are not range-checked here.
        /// </summary>
        [Ignore]
        public bool IsValid => Mon || Tue || Wed || Thu || Fri || Sat || Sun;

        [Ignore]
        public string NextOccurrance
        {
            get
            {
                // For a disabled plan the lookup would return DateTime.MinValue, so fixed text is
                // shown instead.
                if (!Enabled)
                {
                    return Strings.TrainingPlanDisabled;
                }

                // The plan's hour and minute are local time, so the day and time are taken locally;
                // "g" formats the result in the current culture.
                var now = DateTime.Now;
                // For one plan, this is now, with its seconds dropped, plus that plan's seconds
                // until its next slot.
                var due = TrainingPlanRecordExtensions.GetTestingPlanRecords(this, now);

                return string.Format(Strings.TrainingPlanNext, due.ToString("g"));
            }
        }
    }
}
