// Stand-in for Xamarin.Android.Support.v4's NotificationCompat: builds the stand-in Notification
// from the title, text and channel it is given (there is no status bar to show icons or take taps).
using Android.App;
using Android.Content;

namespace Android.Support.V4.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            string title, text, channelId;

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

            public Builder SetSmallIcon(int icon) => this;

            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) => this;

            public Builder SetContentIntent(PendingIntent intent) => this;

            public Notification Build() => new Notification(title, text, channelId);
        }
    }
}
