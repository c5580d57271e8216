// Stand-in for Xamarin.Firebase.Analytics' FirebaseAnalytics: one instance per process that prints
// each screen and event it is given ("[firebase] ...") while collection is enabled; nothing is
// sent.
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        static FirebaseAnalytics instance;
        bool enabled = true;

        FirebaseAnalytics()
        {
        }

        public static FirebaseAnalytics GetInstance(Context context) => instance ??= new FirebaseAnalytics();

        public void SetAnalyticsCollectionEnabled(bool enabled) => this.enabled = enabled;

        public void SetCurrentScreen(Activity activity, string screenName, string screenClassOverride)
        {
            if (enabled)
                Console.WriteLine("[firebase] screen " + screenName + " (" + screenClassOverride + ")");
        }

        public void LogEvent(string name, Bundle parameters)
        {
            if (enabled)
                Console.WriteLine("[firebase] event " + name + " " + parameters);
        }
    }
}
