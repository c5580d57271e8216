// Stand-in for Mono.Android's Android.OS.Looper: the "main thread" of the app. There is no Android
// here, so the looper is a plain thread-affine queue: the thread that calls PrepareMainLooper() and
// then Loop() runs every message posted to it, in order, each at its due time, with a
// SynchronizationContext that brings awaits back to it. A host program or a test chooses the thread
// (or calls StartMainThread() to get one of its own), posts work through a Handler and, with
// Handler.PostAndWait, waits until the work has run there.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        [ThreadStatic] static Looper current;
        static Looper main;
        static readonly Stopwatch clock = Stopwatch.StartNew();

        readonly List<Message> queue = new List<Message>();
        bool quitting;

        Looper()
        {
            Thread = Thread.CurrentThread;
        }

        /// <summary>The looper of the app's main thread; null until PrepareMainLooper has run.</summary>
        public static Looper MainLooper => main;

        /// <summary>The thread this looper runs on.</summary>
        public Thread Thread { get; }

        public bool IsCurrentThread => Thread == Thread.CurrentThread;

        public static Looper MyLooper() => current;

        public static void Prepare()
        {
            if (current != null)
                throw new InvalidOperationException("Only one Looper may be created per thread");
            current = new Looper();
        }

        /// <summary>Makes the calling thread the app's main thread.</summary>
        public static void PrepareMainLooper()
        {
            Prepare();
            lock (clock)
            {
                if (main != null)
                    throw new InvalidOperationException("The main Looper has already been prepared.");
                main = current;
            }
        }

        /// <summary>
        /// Stand-in only: starts a thread named "main" that prepares the main looper and loops, and
        /// returns that looper once it is ready (for a test that has no thread of its own to give).
        /// </summary>
        public static Looper StartMainThread()
        {
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                PrepareMainLooper();
                ready.Set();
                Loop();
            }) { Name = "main", IsBackground = true };
            thread.Start();
            ready.Wait();
            return main;
        }

        /// <summary>Runs the calling thread's queue until Quit is called.</summary>
        public static void Loop()
        {
            var me = current ?? throw new InvalidOperationException("No Looper; Looper.Prepare() wasn't called on this thread.");
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(me));
            try
            {
                Message next;
                while ((next = me.Next()) != null)
                {
                    try
                    {
                        next.Action();
                    }
                    catch (Exception e)
                    {
                        // Android would end the app here; the stand-in prints it as Android logs it
                        // and goes on, so a host or a test sees the fault and keeps its main thread.
                        Console.Error.WriteLine("FATAL EXCEPTION: " + me.Thread.Name + Environment.NewLine + e);
                    }
                    finally
                    {
                        next.Done?.Set();
                    }
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>Ends Loop() at once; messages still queued are dropped.</summary>
        public void Quit()
        {
            lock (queue)
            {
                quitting = true;
                foreach (var m in queue)
                    m.Done?.Set();
                queue.Clear();
                Monitor.PulseAll(queue);
            }
        }

        /// <summary>Ends Loop() once the messages already due have run.</summary>
        public void QuitSafely()
        {
            Enqueue(Quit, 0, null);
        }

        internal static long Now => clock.ElapsedMilliseconds;

        internal bool Enqueue(Action action, long delayMillis, ManualResetEventSlim done)
        {
            lock (queue)
            {
                if (quitting)
                    return false;
                var m = new Message { Action = action, Due = Now + Math.Max(0, delayMillis), Done = done };
                int i = queue.Count;
                while (i > 0 && queue[i - 1].Due > m.Due)
                    i--;
                queue.Insert(i, m);
                Monitor.PulseAll(queue);
                return true;
            }
        }

        Message Next()
        {
            lock (queue)
            {
                while (true)
                {
                    if (quitting)
                        return null;
                    if (queue.Count > 0)
                    {
                        long wait = queue[0].Due - Now;
                        if (wait <= 0)
                        {
                            var m = queue[0];
                            queue.RemoveAt(0);
                            return m;
                        }
                        Monitor.Wait(queue, (int)Math.Min(wait, int.MaxValue));
                    }
                    else
                        Monitor.Wait(queue);
                }
            }
        }

        sealed class Message
        {
            public Action Action;
            public long Due;
            public ManualResetEventSlim Done;
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;

            public LooperSynchronizationContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => looper.Enqueue(() => d(state), 0, null);

            public override void Send(SendOrPostCallback d, object state)
            {
                if (looper.IsCurrentThread)
                    d(state);
                else
                    new Handler(looper).PostAndWait(() => d(state));
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
