// Stand-in for Mono.Android's Android.App notifications: there is no status bar, so the
// NotificationManager prints each notification it shows ("[notification] title: text"). As on
// Android 8 and later, a notification whose channel was never created is dropped with a log line.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.App
{
    public class Notification : Java.Lang.Object, IParcelable
    {
        internal Notification(string title, string text, string channelId)
        {
            Title = title; Text = text; ChannelId = channelId;
        }

        public string Title { get; }
        public string Text { get; }
        public string ChannelId { get; }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
        }

        public string Id { get; }
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
    }

    public class NotificationManager : Java.Lang.Object
    {
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        internal NotificationManager()
        {
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (channels)
                channels[channel.Id] = channel;
        }

        public void Notify(int id, Notification notification)
        {
            bool known;
            lock (channels)
                known = notification.ChannelId != null && channels.ContainsKey(notification.ChannelId);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O && !known)
            {
                Console.WriteLine("[notification] dropped (no channel found for channelId=" + (notification.ChannelId ?? "null") + "): " + notification.Title);
                return;
            }
            Console.WriteLine("[notification] " + notification.Title + ": " + notification.Text);
        }
    }
}
