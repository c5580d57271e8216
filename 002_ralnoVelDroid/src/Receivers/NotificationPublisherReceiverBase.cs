/*
 * Posts a notification delivered by a broadcast. The Notification arrives as a parcelable extra
 * under NOTIFICATION, and its id as an int extra under NOTIFICATION_ID that defaults to 0. Reusing
 * an id replaces the earlier notification.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using ralnoVel.Core.Interfaces;

namespace ralnoVel.Droid.Receivers
{
    public class NotificationPublisherReceiverBase : BroadcastReceiver
	{
		public static String NOTIFICATION_ID = "notification-id";
		public static String NOTIFICATION = "notification";
		public static String NOTIFICATION_CHANNEL = "notify_001";

		public override void OnReceive(Context context, Intent intent)
		{
    		NotificationManager nm = (NotificationManager)context.GetSystemService(Context.NotificationService);
			Android.App.Notification notification = (Android.App.Notification)intent.GetParcelableExtra(NOTIFICATION);
			int id = intent.GetIntExtra(NOTIFICATION_ID, 0);

			// From Android 8.0 (API 26) a notification must belong to a channel, so the channel is
			// created first; creating an existing channel again is allowed.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
			{
    			NotificationChannel channel = new NotificationChannel(NOTIFICATION_CHANNEL, "Notification Channel", NotificationImportance.Default);
				nm.CreateNotificationChannel(channel);
			}

			nm.Notify(id, notification);
		}
	}
}
