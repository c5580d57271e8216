// Stand-in for Mono.Android's Android.App.AlarmManager: keeps each alarm (one per PendingIntent,
// as Android does) and sends its PendingIntent when the device's wall clock
// (SystemClock.CurrentTimeMillis) reaches the trigger time. A test that moves the wall clock
// (SystemClock.SetCurrentTimeMillis) sets off the alarms that fall due in between at once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.OS;

namespace Android.App
{
    public class AlarmManager : Java.Lang.Object
    {
        readonly Dictionary<PendingIntent, long> alarms = new Dictionary<PendingIntent, long>();
        readonly Timer timer;

        internal AlarmManager()
        {
            timer = new Timer(_ => Check());
            SystemClock.WallTimeChanged += Check;
        }

        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            lock (alarms)
                alarms[operation] = triggerAtMillis;
            Check();
        }

        public void Cancel(PendingIntent operation)
        {
            lock (alarms)
                alarms.Remove(operation);
            Check();
        }

        /// <summary>Sends what is due and sets the timer for the next one.</summary>
        void Check()
        {
            List<PendingIntent> due;
            long next = Timeout.Infinite;
            lock (alarms)
            {
                long now = SystemClock.CurrentTimeMillis();
                due = alarms.Where(a => a.Value <= now).Select(a => a.Key).ToList();
                foreach (var pi in due)
                    alarms.Remove(pi);
                if (alarms.Count > 0)
                    next = Math.Max(0, alarms.Values.Min() - now);
                timer.Change(Math.Min(next, int.MaxValue - 1), Timeout.Infinite);
            }
            foreach (var pi in due)
                pi.Send();
        }
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
    }
}
