/*
 * Works out how many seconds remain until a training plan is next due, using only hours and
 * minutes. It also formats the plan's weekdays and time as a short summary in which consecutive
 * days collapse into ranges.
 */
using System;
using ralnoVel.Core.Extensions;
using ScaleTrainer.Extensions;
using ScaleTrainer.Resources;

namespace ScaleTrainer.Database.Extensions
{
    public static class TrainingPlanExtensions
    {
        /// <summary>
        /// Returns the seconds from nowDateTime to the plan's next time, counting only hour and
        /// minute, so seconds within the current minute are ignored. A plan with no weekday set is
        /// never due and gives long.MaxValue.
        /// </summary>
        public static long SecondsUntil(this TrainingPlanRecord plan, DateTime nowDateTime)
        {
            // Rebuilds the value from its ticks, so the copy's Kind is Unspecified.
            var now = new DateTime(nowDateTime.Ticks);
            long seconds = 0;
            if (plan.IsForLaterToday(now))
            {
                // For example, at 09:30 with a plan at 18:00, the result is 64800 - 34200 = 30600
                // seconds.
                var distFromMidnight = SecondsFromMidnight(now.Hour, now.Minute);
                var planFromMidnight = SecondsFromMidnight(plan.Hour, plan.Min);

                seconds += planFromMidnight - distFromMidnight;
            }
            else
            {
                var distFromMidnight = SecondsFromMidnight(now.Hour, now.Minute);
                // Counts the seconds left until midnight first. For example, at Monday 20:00 with
                // a plan at 07:00 on Wednesday only: 14400 to midnight, plus 86400 for Tuesday,
                // plus 25200 gives 126000.
                seconds += (24 * 60 * 60) - distFromMidnight;

                now = now.AddDays(1);
                // With no weekday set the loop below would never find a day.
                if (!plan.IsValid)
                    return long.MaxValue;
                // The date moves forward before the first check, so a plan set only for today's
                // weekday, with its time already past, loops six times and lands one week later.
                while(!plan.IsDaySet(now.DayOfWeek))
                {
                    seconds += 24 * 60 * 60;
                    now = now.AddDays(1);
                }

                var planFromMidnight = SecondsFromMidnight(plan.Hour, plan.Min);
                seconds += planFromMidnight;
            }

            return seconds;
        }

        /// <summary>
        /// For example, 7:30 gives (7 * 60 + 30) * 60 = 27000.
        /// </summary>
        static int SecondsFromMidnight(int hour, int min)
        {
            return ((hour * 60) + min) * 60;
        }

        public static string Summary(this TrainingPlanRecord plan)
        {
            //Keep track of whether we've got consecutive days
            var ret = "";
            // Index 0 is Monday and 6 is Sunday, so a run never wraps from Sunday back to Monday.
            var days = new bool[7] { plan.Mon, plan.Tue, plan.Wed, plan.Thu, plan.Fri, plan.Sat, plan.Sun };
            var lastItem = false;
            for (var i = 0; i < 7; i++)
            {
                if (days[i])
                {
                    // Inside a run only the last day is written, with "- " before it. Monday,
                    // Tuesday, Wednesday and Friday give "Mon- Wed, Fri", and Monday with Tuesday
                    // gives "Mon- Tue", using the short day names.
                    if (lastItem)
                    {
                        // The i >= 6 test comes first, so days[7] is never read.
                        if (i >= 6 || !days[i + 1])
                        {
                            ret += "- " + IndexToShortName(i);
                        }
                    }
                    else
                    {
                        if (ret.Length > 0)
                            ret += ", ";
                        ret += IndexToShortName(i);
                    }

                    lastItem = true;
                }
                else
                {
                    lastItem = false;
                }
            }

            // Hour and minute are passed unformatted, so any padding comes from TrainingSummary; a
            // plan with no days gives an empty day list.
            ret = string.Format(Strings.TrainingSummary, plan.Hour, plan.Min, ret);

            return ret;
        }

        /// <summary>
        /// Any index outside 0 to 6 gives null.
        /// </summary>
        static string IndexToShortName(int index)
        {
            if (index == 0)
                return Strings.DayMon;
            if (index == 1)
                return Strings.DayTue;
            if (index == 2)
                return Strings.DayWed;
            if (index == 3)
                return Strings.DayThu;
            if (index == 4)
                return Strings.DayFri;
            if (index == 5)
                return Strings.DaySat;
            if (index == 6)
                return Strings.DaySun;

            return null;
        }
    }
}
