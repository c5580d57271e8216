/*
 * Adds a training plan through the date picker, edits its time and then deletes it, checking the
 * database, the list and the reminders at each step. Reminders are checked by moving the Android
 * system clock to a moment and collecting the notification lines printed. The clock is put back to
 * now in finally.
 */
using System;
using System.Linq;
using Android.OS;
using ralnoVel.Core.Resources;
using ScaleTrainer.Database;
using ScaleTrainer.Database.Extensions;
using ScaleTrainer.Enums;
using ScaleTrainer.Extensions;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using ScaleTrainer.View;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    [Collection("App")]
    public class TrainingPlanTests
    {
        readonly StartedApp _app;

        public TrainingPlanTests(StartedApp app)
        {
            _app = app;
        }

        [Fact]
        public void APlanAddedEditedAndDeletedThroughTheDatePicker_RemindsAtItsTimeUntilDeleted()
        {
            _app.Home();
            _app.Menu(Strings.TrainingPlanTitle);
            Assert.IsType<TrainingPlanPage>(_app.Page);

            // A session two days ahead, so it is the next one whatever the time now.
            var day = DateTime.Today.AddDays(2);
            _app.Tap(CoreStrings.BtnAdd);
            Assert.IsType<DatePickerPage>(_app.Page);
            // The save button is kept so that its enabled state can be read after each change; it
            // stays off while no day is chosen.
            var save = _app.Shown<Button>().Single(b => b.Text == CoreStrings.BtnAdd);
            Assert.False(save.IsEnabled);
            // Set all turns every day on, Clear all every day off; the save button follows.
            _app.Tap(Strings.BtnSetAll);
            Assert.All(_app.Shown<Switch>(), s => Assert.True(s.IsToggled));
            Assert.True(save.IsEnabled);
            _app.Tap(Strings.BtnClearAll);
            Assert.All(_app.Shown<Switch>(), s => Assert.False(s.IsToggled));
            Assert.False(save.IsEnabled);
            // DayOfWeek counts from Sunday = 0, and adding 6 mod 7 puts Monday first, matching the
            // order of the switches: Wednesday (3) is switch 2, and Sunday (0) is switch 6.
            var dayIndex = ((int)day.DayOfWeek + 6) % 7;
            _app.Run(() => _app.Shown<Switch>()[dayIndex].IsToggled = true);
            // Pickers are set directly on the main thread, just as a person's choice would set
            // them.
            _app.Run(() => _app.Shown<TimePicker>().Single().Time = new TimeSpan(10, 0, 0));
            Assert.True(save.IsEnabled);
            _app.Tap(CoreStrings.BtnAdd);

            var plan = Assert.Single(DatabaseService.Instance().GetTestingPlanRecords());
            Assert.True(plan.IsDaySet(day.DayOfWeek));
            Assert.Equal((10, 0), (plan.Hour, plan.Min));
            // The list row shows the same summary as the stored plan.
            Assert.Equal(plan.Summary, _app.Items<TrainingPlanRecord>().Single().Summary);

            // Edited to 11:00: the reminder moves with it.
            _app.Select<TrainingPlanRecord>(_ => true);
            Assert.IsType<DatePickerPage>(_app.Page);
            _app.Run(() => _app.Shown<TimePicker>().Single().Time = new TimeSpan(11, 0, 0));
            _app.Tap(CoreStrings.BtnEdit);
            Assert.Equal(11, DatabaseService.Instance().GetTestingPlanRecords().Single().Hour);

            var user = DatabaseService.Instance().GetCurrentUser();
            var reminder = "[notification] " + string.Format(Strings.NotificationTitle, user.Username, ((InstrumentEnum)user.Instrument).ToShortName()) + ": " + Strings.NotificationBody;
            try
            {
                // Thirty seconds after the old 10:00 time nothing fires, while after 11:00 exactly
                // one reminder does, so the edit replaced the first reminder.
                Assert.Empty(PrintedAt(day.AddHours(10).AddSeconds(30)));
                Assert.Equal(new[] { reminder }, (string[])PrintedAt(day.AddHours(11).AddSeconds(30)));
                // The clock goes back to now before the plan is edited again.
                SetClock(DateTime.UtcNow);

                // Saved again it is queued again; deleted after the confirm popup, it is cancelled.
                _app.Select<TrainingPlanRecord>(_ => true);
                // Saving without changes queues the reminder once more, so the later empty check
                // shows that deleting cancels it.
                _app.Tap(CoreStrings.BtnEdit);
                _app.ContextAction<TrainingPlanRecord>(_ => true, Strings.BtnDelete);
                // Before Yes, the plan is still stored.
                Assert.NotNull(DatabaseService.Instance().GetTestingPlanRecords().SingleOrDefault());
                _app.Tap(CoreStrings.BtnYes);
                Assert.Empty(DatabaseService.Instance().GetTestingPlanRecords());
                Assert.Empty(_app.Items<TrainingPlanRecord>());
                Assert.Empty(PrintedAt(day.AddHours(11).AddSeconds(30)));
            }
            finally
            {
                SetClock(DateTime.UtcNow);
            }
        }

        /// <summary>The notifications shown when the device's clock is moved to the time (local unless given as UTC).</summary>
        string[] PrintedAt(DateTime time)
        {
            // Only lines printed from here until disposal are collected. The empty Run lets the
            // work posted after the clock change run before the lines are filtered.
            using var printed = new Printed();
            SetClock(time);
            _app.Run(() => { });
            return printed.Starting("[notification]");
        }

        /// <summary>
        /// DateTimeOffset takes the local offset for a local or unspecified time and zero for a UTC
        /// one, and the result is given in Unix milliseconds.
        /// </summary>
        static void SetClock(DateTime time) => SystemClock.SetCurrentTimeMillis(new DateTimeOffset(time).ToUnixTimeMilliseconds());
    }
}
