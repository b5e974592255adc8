// Stand-in for Android's main (UI) thread: one thread that runs what is posted to it, in order,
// with a SynchronizationContext so that awaits started on it come back to it.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace BatMobile.Host.Platform
{
    public sealed class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback, object)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly Thread _thread;

        public MainLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsOnMainThread => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsOnMainThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
                done.Wait();
                if (error != null) throw error;
            }
        }

        /// <summary>Runs <paramref name="action"/> on the main thread and waits for it.</summary>
        public void Invoke(Action action) => Send(_ => action(), null);

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in _queue.GetConsumingEnumerable())
            {
                try
                {
                    callback(state);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"Unhandled on main thread: {e}");
                }
            }
        }
    }
}
