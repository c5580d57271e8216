// Stand-in for Mono.Android's Android.OS.SystemClock: the device's wall clock, the machine's time
// plus an offset that only SetCurrentTimeMillis changes, so a test may move the device's time
// forward and see alarms (AlarmManager) that fall due in between go off.
using System;

namespace Android.OS
{
    public static class SystemClock
    {
        static long offsetMillis;

        internal static event Action WallTimeChanged;

        /// <summary>Stand-in only: the device's wall time in milliseconds since 1970 (UTC), as Java's System.currentTimeMillis().</summary>
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + System.Threading.Interlocked.Read(ref offsetMillis);

        /// <summary>Sets the device's wall time (milliseconds since 1970, UTC).</summary>
        public static bool SetCurrentTimeMillis(long millis)
        {
            System.Threading.Interlocked.Exchange(ref offsetMillis, millis - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            WallTimeChanged?.Invoke();
            return true;
        }
    }
}
