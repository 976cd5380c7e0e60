// Stand-in for the Android main thread's Looper: one UI thread with a message queue that Forms posts to.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class MainLooper : SynchronizationContext
    {
        internal static readonly MainLooper Instance = new MainLooper();

        static readonly Queue<(SendOrPostCallback Callback, object State)> queue = new Queue<(SendOrPostCallback, object)>();
        static Thread thread;
        static bool busy;
        static bool quit;
        static int operations;

        /// <summary>
        /// The first thread to call Prepare stays the main thread, where Android fixes its main
        /// thread when the process starts.
        /// </summary>
        internal static bool IsMainThread => Thread.CurrentThread == thread;

        // The thread that creates the activity is the main thread, as on a device.
        internal static void Prepare()
        {
            lock (queue)
            {
                thread ??= Thread.CurrentThread;
            }
            if (IsMainThread)
            {
                SetSynchronizationContext(Instance);
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue)
            {
                queue.Enqueue((d, state));
                Monitor.PulseAll(queue);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(s =>
                {
                    try
                    {
                        d(s);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        // async void methods (event handlers, commands, OnAppearing) count as work in progress until they end.
        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        internal static void Loop()
        {
            Prepare();
            while (true)
            {
                (SendOrPostCallback Callback, object State) item;
                lock (queue)
                {
                    while (queue.Count == 0 && !quit)
                    {
                        Monitor.Wait(queue);
                    }
                    if (quit)
                    {
                        return;
                    }
                    item = queue.Dequeue();
                    busy = true;
                }
                try
                {
                    item.Callback(item.State);
                }
                catch (Exception ex)
                {
                    Platform.Print("crash", ex.ToString());
                }
                finally
                {
                    lock (queue)
                    {
                        busy = false;
                    }
                }
            }
        }

        internal static void Quit()
        {
            lock (queue)
            {
                quit = true;
                Monitor.PulseAll(queue);
            }
        }

        // True once the queue is empty, nothing runs and no async handler is pending, for a short quiet spell.
        internal static bool WaitIdle(TimeSpan timeout)
        {
            var clock = Stopwatch.StartNew();
            var quiet = TimeSpan.Zero;
            while (clock.Elapsed < timeout)
            {
                bool idle;
                lock (queue)
                {
                    idle = queue.Count == 0 && !busy && Volatile.Read(ref operations) == 0;
                }
                if (!idle)
                {
                    quiet = clock.Elapsed;
                }
                else if (clock.Elapsed - quiet > TimeSpan.FromMilliseconds(100))
                {
                    return true;
                }
                Thread.Sleep(10);
            }
            return false;
        }
    }
}
