/*
 * Schedules and cancels local notifications through the Android alarm manager. Subclasses supply
 * the broadcast receiver that publishes the notification, the activity opened on tap and the small
 * icon, and they may add extras to the receiver intent. ScheduleNotification builds the
 * notification up front, packs it with its id into an intent for the receiver, and sets an exact
 * wake-up alarm. CancelNotification rebuilds the same intent so that the alarm manager can match
 * and remove the pending alarm.
 */
using System;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using ralnoVel.Core.Interfaces;
using ralnoVel.Droid.Receivers;
using ralnoVel.Droid.Utils;
using Xamarin.Forms;
using Application = Android.App.Application;

namespace ralnoVel.Droid.Services
{
	public abstract class NotificationServiceBase : INotificationService
	{
		public abstract System.Type ReceiverType();
		public abstract System.Type ActivityToLaunch();
		public abstract int SmallIconResId();

		/// <summary>
		/// Runs after the id and notification extras are set, so a subclass can add or replace
		/// extras before the pending intent is created.
		/// </summary>
		public virtual void UpdateIntent(Intent notificationPressedIntent)
		{
			// nothing to do
		}

		public virtual Color LargeIconTint()
		{
			return Color.White;
		}

		#region INotificationService Implementation

		public void ScheduleNotification(string title, string message, string largeIcon, DateTime when, int id)
		{
			Intent notificationIntent = new Intent(Android.App.Application.Context, ReceiverType());
			notificationIntent.PutExtra(NotificationPublisherReceiverBase.NOTIFICATION_ID, id);
			notificationIntent.PutExtra(NotificationPublisherReceiverBase.NOTIFICATION, CreateNotification(title, message, largeIcon));
			UpdateIntent(notificationIntent);
			// With request code 0 and UpdateCurrent, a matching existing pending intent is reused
			// and its extras are replaced by these.
			PendingIntent pendingIntent = PendingIntent.GetBroadcast(Application.Context, 0, notificationIntent, PendingIntentFlags.UpdateCurrent);

			DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// Gives milliseconds since the Unix epoch in UTC, which is what the alarm manager
			// takes. A local time is converted to UTC first. Example: 1970-01-01 00:00:01 UTC is
			// 10,000,000 ticks, and dividing by 10,000 gives 1000 ms.
			long dTime = ((when.ToUniversalTime().Ticks - epoch.Ticks)/TimeSpan.TicksPerMillisecond);
			Java.Util.Date javaDate = new Java.Util.Date(dTime);
			AlarmManager alarmManager = Android.App.Application.Context.GetSystemService(Android.App.Application.AlarmService) as AlarmManager;
			// RtcWakeup fires at that wall-clock time and wakes the device if it is asleep.
			alarmManager.SetExact(AlarmType.RtcWakeup, dTime, pendingIntent);
		}

		public void CancelNotification(string title, string message, string largeIcon, DateTime when, int id)
		{
			// The intent is built the same way as in ScheduleNotification so that the pending
			// intent matches the one that set the alarm.
			Intent notificationIntent = new Intent(Android.App.Application.Context, ReceiverType());
			notificationIntent.PutExtra(NotificationPublisherReceiverBase.NOTIFICATION_ID, id);
			notificationIntent.PutExtra(NotificationPublisherReceiverBase.NOTIFICATION, CreateNotification(title, message, largeIcon));
			UpdateIntent(notificationIntent);
			PendingIntent pendingIntent = PendingIntent.GetBroadcast(Application.Context, 0, notificationIntent, PendingIntentFlags.UpdateCurrent);
			AlarmManager alarmManager = Android.App.Application.Context.GetSystemService(Android.App.Application.AlarmService) as AlarmManager;
			alarmManager.Cancel(pendingIntent);
		}

		#endregion

		protected Android.App.Notification CreateNotification(string title, string message, string largeIcon)
		{
			NotificationCompat.Builder builder = new NotificationCompat.Builder(Application.Context, NotificationPublisherReceiverBase.NOTIFICATION_CHANNEL);
			Type classType = ActivityToLaunch();
			// With a null activity type, the notification has no tap action.
			if (null != classType)
			{
				Intent resultIntent = new Intent(Application.Context, ActivityToLaunch());
				// ClearTask together with NewTask opens the activity in a fresh task and drops
				// whatever the app's task held.
				resultIntent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
				PendingIntent resultPendingIntent = PendingIntent.GetActivity(Application.Context, 0, resultIntent, (PendingIntentFlags)0);
				builder.SetContentIntent(resultPendingIntent);
			}
			if (!string.IsNullOrEmpty(title))
			{
				builder.SetContentTitle(title);
			}
			if (!string.IsNullOrEmpty(message))
			{
				builder.SetContentText(message);
			}
			if (!string.IsNullOrEmpty(largeIcon))
			{
				// A name with no matching bitmap drawable gives a null bitmap here.
				builder.SetLargeIcon(Utils.BitmapUtils.ResourceNameToBitmap(largeIcon));
			}
			builder.SetSmallIcon(SmallIconResId());
			return builder.Build();
		}
	}
}
