// Stand-in for HockeySDK's HockeyApp.Android.Metrics.MetricsManager: usage events are printed
// ("[hockeyapp] event name {properties}") instead of sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HockeyApp.Android.Metrics
{
    public static class MetricsManager
    {
        public static void Register(global::Android.App.Application application, string appIdentifier)
            => Console.WriteLine("[hockeyapp] metrics registered for " + appIdentifier);

        public static void TrackEvent(string eventName) => Console.WriteLine("[hockeyapp] event " + eventName);

        public static void TrackEvent(string eventName, IDictionary<string, string> properties)
            => Console.WriteLine("[hockeyapp] event " + eventName + " {" + string.Join(", ", (properties ?? new Dictionary<string, string>()).Select(p => p.Key + "=" + p.Value)) + "}");
    }
}

namespace HockeyApp.Android.Utils
{
    /// <summary>HockeySDK's Utils namespace: imported by the app, nothing used; this class gives it a member.</summary>
    public static class HockeyLog
    {
    }
}
