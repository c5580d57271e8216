/*
 * Notification row that copies a training plan's schedule and adds plan, user, instrument and
 * syllabus ids to the inherited fields.
 */
namespace ScaleTrainer.Database
{
    public class PendingNotification : TrainingPlanRecord
    {
        public int PlanId { get; set; }
        public int UserId { get; set; }
        public int InstrumentId { get; set; }
        public int SyllabusId { get; set; }

        /// <summary>
        /// Copies the day flags, time and enabled flag, and keeps the plan's Id as PlanId. Its own
        /// Id, UserId, InstrumentId and SyllabusId are left as they were. Returns this so the call
        /// can be chained.
        /// </summary>
        public PendingNotification FromPlan(TrainingPlanRecord r)
        {
            PlanId = r.Id;
            Mon = r.Mon;
            Tue = r.Tue;
            Wed = r.Wed;
            Thu = r.Thu;
            Fri = r.Fri;
            Sat = r.Sat;
            Sun = r.Sun;
            Hour = r.Hour;
            Min = r.Min;
            Enabled = r.Enabled;

            return this;
        }
    }
}
