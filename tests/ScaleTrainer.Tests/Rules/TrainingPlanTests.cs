/*
 * Checks when a practice plan is next due, using GetTestingPlanRecords on one record and on a
 * list, and what its Summary says. Plan builds a record from a seven-character day mask plus hour
 * and minute. At parses fixed times in the invariant culture, so the results do not depend on the
 * machine clock or locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ScaleTrainer.Database;
using ScaleTrainer.Extensions;
using Xunit;

namespace ScaleTrainer.Tests.Rules
{
    /// <summary>When a practice plan is next due (the reminder's time) and how it is summed up.</summary>
    public class TrainingPlanTests
    {
        /// <summary>Days as seven letters Monday first, a dot for a day not set.</summary>
        static TrainingPlanRecord Plan(string days, int hour, int min, bool enabled = true) => new TrainingPlanRecord
        {
            Mon = days[0] != '.', Tue = days[1] != '.', Wed = days[2] != '.', Thu = days[3] != '.',
            Fri = days[4] != '.', Sat = days[5] != '.', Sun = days[6] != '.',
            Hour = hour, Min = min, Enabled = enabled,
        };

        /// <summary>
        /// Seconds are optional, so a case can include them where being seconds past the planned
        /// minute matters.
        /// </summary>
        static DateTime At(string s) => DateTime.ParseExact(s, new[] { "yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None);

        // 2026-12-14 is a Monday.
        [Theory]
        [InlineData("2026-12-14 09:30:45", "M......", 18, 0, "2026-12-14 18:00")]
        [InlineData("2026-12-14 18:00:10", "M......", 18, 0, "2026-12-21 18:00")]
        [InlineData("2026-12-19 20:00", ".....SS", 8, 0, "2026-12-20 08:00")]
        [InlineData("2026-12-15 10:00", "M......", 9, 30, "2026-12-21 09:30")]
        public void APlanIsDueAtItsTimeOnItsNextDay_LaterTodayOnlyWhenTheTimeIsStillAhead(string now, string days, int hour, int min, string due)
        {
            // At Monday 09:30:45 a Monday 18:00 plan is due that day, but at 18:00:10 it is due
            // the next Monday; Saturday 20:00 with an 08:00 weekend plan gives Sunday 08:00.
            Assert.Equal(At(due), Plan(days, hour, min).GetTestingPlanRecords(At(now)));
        }

        [Fact]
        public void TheNearestEnabledPlanIsNext_NoneWhenNothingIsEnabled()
        {
            var tuesday = Plan(".T.....", 7, 0);
            var plans = new List<TrainingPlanRecord> { Plan("M......", 18, 0, false), Plan("..W....", 9, 0), tuesday };

            // The disabled Monday plan is skipped, and from Monday 10:00 Tuesday 07:00 beats
            // Wednesday 09:00; out returns that very record.
            Assert.Equal(At("2026-12-15 07:00"), plans.GetTestingPlanRecords(At("2026-12-14 10:00"), out var next));
            Assert.Same(tuesday, next);
            // With no enabled plan, the result is DateTime.MinValue and out is null.
            Assert.Equal(DateTime.MinValue, new List<TrainingPlanRecord> { Plan("M......", 18, 0, false) }.GetTestingPlanRecords(At("2026-12-14 10:00"), out next));
            Assert.Null(next);
        }

        [Fact]
        public void APlanWithNoDaySetIsNeverDue()
        {
            var plans = new List<TrainingPlanRecord> { Plan(".......", 9, 0), Plan(".T.....", 7, 0) };
            // The plan with no days neither wins nor stops the Tuesday plan from being found.
            Assert.Equal(At("2026-12-15 07:00"), plans.GetTestingPlanRecords(At("2026-12-14 10:00"), out _));
        }

        [Theory]
        [InlineData("MTW.F..", 9, 5, "09:05 Mon- Wed, Fri")]
        [InlineData("MTWTFSS", 7, 0, "07:00 Mon- Sun")]
        public void TheSummaryGivesTheTimeAndTheRunsOfDays(string days, int hour, int min, string summary)
        {
            // Consecutive days join as a run with "- ", and separate runs are split by ", ", so
            // MTW.F.. gives "Mon- Wed, Fri".
            Assert.Equal(summary, Plan(days, hour, min).Summary);
        }
    }
}
