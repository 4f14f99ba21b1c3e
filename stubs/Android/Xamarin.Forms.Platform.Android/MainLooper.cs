// Stand-in for Android's main (UI) thread and its Looper (Xamarin.Forms.Platform.Android, not available here):
// one thread runs a queue of work items; it is the SynchronizationContext of that thread, so async
// continuations come back to it, and it counts the async void operations still running on it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class MainLooper : SynchronizationContext
    {
        private readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> _queue =
            new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();
        private Thread _thread;
        private int _operations;
        private int _running;

        public static MainLooper Current { get; } = new MainLooper();

        /// <summary>
        /// Called on the main thread after every work item.
        /// </summary>
        public event Action ItemDone;

        public bool IsMainThread => Thread.CurrentThread == _thread;

        /// <summary>
        /// No work queued or running and no async void operation of the main thread pending.
        /// </summary>
        public bool IsIdle => _queue.Count == 0 && Volatile.Read(ref _running) == 0 && Volatile.Read(ref _operations) <= 0;

        public override void Post(SendOrPostCallback d, object state)
        {
            try
            {
                _queue.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }
            catch (InvalidOperationException)
            {
                // The loop has ended (the program is closing): the work is dropped, as on a finished looper.
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(s =>
                {
                    try
                    {
                        d(s);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, state);
                while (!done.Wait(100))
                {
                    if (_queue.IsAddingCompleted && _queue.Count == 0 && Volatile.Read(ref _running) == 0)
                    {
                        return;
                    }
                }
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public void Post(Action action)
        {
            Post(s => action(), null);
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref _operations);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref _operations);
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        /// <summary>
        /// Runs the queue on the calling thread, which becomes the main thread, until Quit.
        /// An exception that escapes a work item ends the program, as an unhandled exception on
        /// Android's main thread does.
        /// </summary>
        public void Run()
        {
            _thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            foreach (var item in _queue.GetConsumingEnumerable())
            {
                Volatile.Write(ref _running, 1);
                try
                {
                    item.Key(item.Value);
                    ItemDone?.Invoke();
                }
                finally
                {
                    Volatile.Write(ref _running, 0);
                }
            }
        }

        public void Quit()
        {
            _queue.CompleteAdding();
        }

        public bool HasQuit => _queue.IsAddingCompleted;
    }
}
