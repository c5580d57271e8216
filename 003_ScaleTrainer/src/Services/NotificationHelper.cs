/*
 * Keeps scheduled practice reminders in step with the user's testing plans. QueueNextNotification
 * reads the plans from the database singleton and picks the next one due. It stores a
 * pending-notification record tied to the current user, instrument and syllabus, and then asks the
 * platform notification service to schedule the reminder. CancelNotification uses those stored
 * records to find the reminders that belong to a plan.
 */
using System;
using System.Linq;
using ralnoVel.Core.Interfaces;
using ScaleTrainer.Database.Extensions;
using ScaleTrainer.Enums;
using ScaleTrainer.Extensions;
using ScaleTrainer.Interfaces;
using ScaleTrainer.Resources;
using Xamarin.Forms;

namespace ScaleTrainer.Services
{
	public static class NotificationHelper
	{
		/// <summary>
		/// Resolves the database singleton on every access instead of caching it.
		/// </summary>
		private static IDatabaseService DB
		{
			get
			{
				return DatabaseService.Instance();
			}
		}

		public static void QueueNextNotification()
		{
			INotificationService notificationService = DependencyService.Get<INotificationService>();
			var testingPlans = DB.GetTestingPlanRecords();
			// Only plans due from one minute ahead are considered; nextPlan is the local time (the
			// plans' hours are local) handed to the scheduler below.
			var nextPlan = testingPlans.GetTestingPlanRecords(DateTime.Now.AddMinutes(1), out var plan);

			if (plan != null)
			{
				// store the details so we can cancel if needed
				var pendingNotification = new Database.PendingNotification().FromPlan(plan);
				// The user id from this record also identifies the scheduled notification, which
				// lets CancelNotification find it again by user id.
				Database.UserPrefs user = DB.GetCurrentUser();
				pendingNotification.UserId = user.Id;
				pendingNotification.InstrumentId = user.Instrument;
				pendingNotification.SyllabusId = user.CurrentSyllabusId;
				DB.AddPendingNotification(pendingNotification);

				// schedule the actual notification
				var inst = (InstrumentEnum)DB.GetCurrentUser().Instrument;
				var username = DB.GetCurrentUser().Username;
				// The title is filled with the username and the instrument's short name, and both
				// are read fresh from the current user.
				string title = string.Format(Strings.NotificationTitle, username, inst.ToShortName());
				notificationService.ScheduleNotification(title, Strings.NotificationBody, null, nextPlan, user.Id);
			}
		}

		public static void CancelNotification(int planId)
		{
			INotificationService notificationService = DependencyService.Get<INotificationService>();
			var pendingNotifications = DB.GetPendingNotificationsForUser(DB.GetCurrentUserId());
			// A null or empty result cancels nothing.
			if (pendingNotifications != null && pendingNotifications.Count > 0)
			{
				var plansToCancel = pendingNotifications.Where(r => r.PlanId == planId);
				foreach (var p in plansToCancel)
				{
					// Only the stored user id identifies what to cancel; the title, body, extra
					// argument and time are left empty.
					notificationService.CancelNotification(null, null, null, DateTime.MinValue, p.UserId);
				}
			}
		}
	}
}
