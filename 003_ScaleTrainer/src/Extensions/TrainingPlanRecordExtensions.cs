/*
 * Scheduling helpers for training plans: find the enabled plan due soonest and its due time, step
 * through days of the week, and check whether a plan is set for a day or falls later today. Due
 * times come from each record's SecondsUntil, so both GetTestingPlanRecords overloads rely on it.
 */
using System;
using System.Collections.Generic;
using ScaleTrainer.Database;
using ScaleTrainer.Database.Extensions;

namespace ScaleTrainer.Extensions
{
    public static class TrainingPlanRecordExtensions
    {
        /// <summary>
        /// Returns now, cut back to the start of its minute, plus the smallest SecondsUntil among
        /// the enabled records, and puts that record in outRec. Only whole seconds are removed, so
        /// any milliseconds stay. For example, now 10:15:40 with a smallest gap of 2700 seconds
        /// gives 11:00:00. An empty list, or one with no enabled record, gives MinValue and null.
        /// </summary>
        public static DateTime GetTestingPlanRecords(this List<TrainingPlanRecord> allRecords, DateTime now,
                                                     out TrainingPlanRecord outRec)
        {
            outRec = null;

            long minSeconds = long.MaxValue;
            TrainingPlanRecord closestRecord = null;

            foreach (var record in allRecords)
            {
                long seconds = record.SecondsUntil(now);

                // Disabled records are measured but never chosen. Because the test is strict, the
                // first of two equally close records wins.
                if (seconds < minSeconds && record.Enabled)
                {
                    minSeconds = seconds;
                    closestRecord = record;
                }
            }

            if (closestRecord != null)
            {
                outRec = closestRecord;

                // Remove the seconds part
                now = now.AddSeconds(-now.Second);

                // Add the seconds for closest
                return now.AddSeconds(minSeconds);
            }
            else
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Wraps a single record in a list and discards the record it found.
        /// </summary>
        public static DateTime GetTestingPlanRecords(this TrainingPlanRecord rec, DateTime now)
        {
            return GetTestingPlanRecords(new List<TrainingPlanRecord> {rec}, now, out var _);
        }

        /// <summary>
        /// In DayOfWeek, Sunday is 0 and Saturday is 6, so Saturday wraps back to Sunday.
        /// </summary>
        public static DayOfWeek Increment(this DayOfWeek d)
        {
            if (d == DayOfWeek.Saturday)
            {
                return DayOfWeek.Sunday;
            }
            else
            {
                return d + 1;
            }		
        }

        /// <summary>
        /// True only when today's flag is set and the plan's time is strictly after now's hour and
        /// minute. For a 12:00 plan, 11:59 gives true and 12:00 gives false. Enabled is not checked
        /// here.
        /// </summary>
        public static bool IsForLaterToday(this TrainingPlanRecord r, DateTime now)
        {
            var currentDayOfWeek = now.DayOfWeek;

            // Check if this day of the week is set
            if(IsDaySet(r, currentDayOfWeek))
            {
                if (r.Hour > now.Hour ||
                    (r.Hour == now.Hour && r.Min > now.Minute))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsDaySet(this TrainingPlanRecord rec, DayOfWeek dayOfWeek)
        {
            if ((dayOfWeek == DayOfWeek.Monday && rec.Mon) ||
                (dayOfWeek == DayOfWeek.Tuesday && rec.Tue) ||
                (dayOfWeek == DayOfWeek.Wednesday && rec.Wed) ||
                (dayOfWeek == DayOfWeek.Thursday && rec.Thu) ||
                (dayOfWeek == DayOfWeek.Friday && rec.Fri) ||
                (dayOfWeek == DayOfWeek.Saturday && rec.Sat) ||
                (dayOfWeek == DayOfWeek.Sunday && rec.Sun))
            {
                return true;
            }

            return false;
        }
    }
}
