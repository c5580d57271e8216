// Stand-in for Xamarin.Android.Support.v4's NotificationCompat: builds the stand-in Notification
// from what it is given (title, text, icons, channel, tap intent).
using Android.App;
using Android.Content;

namespace Android.Support.V4.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            string title, text, channelId;
            int smallIcon;
            PendingIntent contentIntent;
            Android.Graphics.Bitmap largeIcon;

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId)
            {
                this.channelId = channelId;
            }

            public Builder SetContentTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                this.text = text;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                smallIcon = icon;
                return this;
            }

            public Builder SetLargeIcon(Android.Graphics.Bitmap icon)
            {
                largeIcon = icon;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                contentIntent = intent;
                return this;
            }

            public Notification Build() => new Notification(title, text, smallIcon, largeIcon, contentIntent, channelId);
        }
    }
}
