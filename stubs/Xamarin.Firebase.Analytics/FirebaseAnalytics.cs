// Stand-in for Xamarin.Firebase.Analytics' FirebaseAnalytics: one instance per process that prints
// each screen and event it is given ("[firebase] ..."); nothing is sent.
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        static FirebaseAnalytics instance;

        FirebaseAnalytics()
        {
        }

        public static FirebaseAnalytics GetInstance(Context context) => instance ??= new FirebaseAnalytics();

        public void SetAnalyticsCollectionEnabled(bool enabled)
        {
        }

        public void SetCurrentScreen(Activity activity, string screenName, string screenClassOverride)
            => Console.WriteLine("[firebase] screen " + screenName + " (" + screenClassOverride + ")");

        public void LogEvent(string name, Bundle parameters) => Console.WriteLine("[firebase] event " + name + " " + parameters);
    }
}
