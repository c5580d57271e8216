// Stand-in for Mono.Android's Android.App.PendingIntent: a token for an intent to be sent later.
// As on Android, asking again for the same kind, request code and intent (extras do not count)
// gives the same token, with its extras replaced under UpdateCurrent. Sending a broadcast makes the
// receiver class the intent names and calls its OnReceive on the main thread.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public sealed class PendingIntent : Java.Lang.Object
    {
        static readonly List<PendingIntent> issued = new List<PendingIntent>();
        readonly bool broadcast;
        readonly int requestCode;

        PendingIntent(bool broadcast, int requestCode, Intent intent)
        {
            this.broadcast = broadcast;
            this.requestCode = requestCode;
            Intent = intent;
        }

        internal Intent Intent { get; }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(true, requestCode, intent, flags);

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(false, requestCode, intent, flags);

        static PendingIntent Get(bool broadcast, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (issued)
            {
                var existing = issued.Find(p => p.broadcast == broadcast && p.requestCode == requestCode && p.Intent.FilterEquals(intent));
                if (existing != null)
                {
                    if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
                        existing.Intent.ReplaceExtras(intent);
                    return existing;
                }
                var created = new PendingIntent(broadcast, requestCode, intent);
                issued.Add(created);
                return created;
            }
        }

        public void Send()
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                var receiver = (BroadcastReceiver)Activator.CreateInstance(Intent.Component);
                receiver.OnReceive(Application.Context, Intent);
            });
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x08000000,
    }
}
