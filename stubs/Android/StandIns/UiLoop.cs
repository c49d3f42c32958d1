// Stand-in for Android's main thread (the main Looper's message queue): one thread runs posted
// work in order, with a SynchronizationContext so that awaits resume on it.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace StandIns
{
    public static class UiLoop
    {
        /// <summary>One run of the loop (a host start); work posted to a stopped run is dropped.</summary>
        public sealed class Loop
        {
            internal readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
            internal Thread Thread;
            internal volatile bool Stopping;
            internal int Busy;

            public void Post(Action action)
            {
                if (Queue.IsAddingCompleted) return;
                try { Queue.Add(action); } catch (InvalidOperationException) { }
            }
        }

        static Loop current = new Loop();

        /// <summary>The loop now running (timers keep the one they were started on).</summary>
        public static Loop Current => current;
        public static Thread Thread => current.Thread;
        public static bool IsUiThread => current.Thread != null && Thread.CurrentThread == current.Thread;

        /// <summary>Errors thrown by posted work (also written to stderr).</summary>
        public static event Action<Exception> Error;

        public static void Post(Action action) => current.Post(action);

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public static T Invoke<T>(Func<T> func, int timeoutMs = 30000)
        {
            if (IsUiThread) return func();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim(false)) {
                Post(() => {
                    try { result = func(); } catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                if (!done.Wait(timeoutMs)) throw new TimeoutException("the UI thread did not answer in time");
            }
            if (error != null) throw new AggregateException(error);
            return result;
        }

        /// <summary>True when nothing is queued or running.</summary>
        public static bool Idle => current.Queue.Count == 0 && Volatile.Read(ref current.Busy) == 0;

        /// <summary>Runs the loop on the calling thread until Stop is called.</summary>
        public static void Run()
        {
            var loop = current;
            loop.Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LoopContext(loop));
            foreach (var action in loop.Queue.GetConsumingEnumerable()) {
                Interlocked.Exchange(ref loop.Busy, 1);
                try { action(); }
                catch (Exception ex) {
                    Console.Error.WriteLine("UI thread error: " + ex);
                    HostScreen.Crash(ex);
                    Android.Runtime.AndroidEnvironment.Raise(ex);
                    Error?.Invoke(ex);
                }
                finally { Interlocked.Exchange(ref loop.Busy, 0); }
                if (loop.Stopping) break;
            }
        }

        public static void Stop()
        {
            var loop = current;
            loop.Stopping = true;
            loop.Post(() => { });
            loop.Queue.CompleteAdding();
        }

        /// <summary>Makes a fresh loop (tests start several hosts in one process).</summary>
        public static void Reset()
        {
            if (!current.Queue.IsAddingCompleted) Stop();
            current = new Loop();
        }

        class LoopContext : SynchronizationContext
        {
            readonly Loop loop;
            public LoopContext(Loop loop) { this.loop = loop; }
            public override void Post(SendOrPostCallback d, object state) => loop.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == loop.Thread) d(state);
                else Invoke<object>(() => { d(state); return null; });
            }
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
