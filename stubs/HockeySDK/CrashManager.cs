// Stand-in for HockeySDK's HockeyApp.Android crash reporting: there is no HockeyApp service, so
// registering prints the app id and keeps the listener; nothing is uploaded.
using System;
using Android.Content;

namespace HockeyApp.Android
{
    public static class CrashManager
    {
        public static CrashManagerListener Listener { get; private set; }

        public static void Register(Context context, string appIdentifier, CrashManagerListener listener)
        {
            Listener = listener;
            Console.WriteLine("[hockeyapp] crash reporting registered for " + appIdentifier);
        }
    }

    public abstract class CrashManagerListener : Java.Lang.Object
    {
        public virtual bool ShouldAutoUploadCrashes() => false;

        public virtual string Description => null;
    }
}
