// Stand-in for Mono.Android's Android.OS.Handler: posts work to a Looper's thread (see Looper.cs),
// now or after a delay. PostAndWait is the stand-in's own addition: it posts and blocks until the
// work has run on that thread, handing back any exception it threw.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Android.OS
{
    public class Handler : Java.Lang.Object
    {
        public Handler(Looper looper)
        {
            Looper = looper ?? throw new ArgumentNullException(nameof(looper));
        }

        public Looper Looper { get; }

        public bool Post(Action action) => Looper.Enqueue(action, 0, null);

        public bool PostDelayed(Action action, long delayMillis) => Looper.Enqueue(action, delayMillis, null);

        /// <summary>
        /// Stand-in only: runs the action on the looper's thread and returns once it has run there
        /// (at once when called on that thread). Messages posted before it run first.
        /// </summary>
        public void PostAndWait(Action action)
        {
            if (Looper.IsCurrentThread)
            {
                action();
                return;
            }
            ExceptionDispatchInfo fault = null;
            using (var done = new ManualResetEventSlim())
            {
                if (!Looper.Enqueue(() =>
                {
                    try { action(); }
                    catch (Exception e) { fault = ExceptionDispatchInfo.Capture(e); }
                }, 0, done))
                    throw new InvalidOperationException("The looper has quit.");
                done.Wait();
            }
            fault?.Throw();
        }
    }
}
