// Stands in for Mono.Android's Android.OS: Bundle, Build, SystemClock, IBinder, and the main
// thread's message loop (Looper) that runs every UI callback of the app, one at a time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder
    {
    }

    public enum BuildVersionCodes
    {
        JellyBeanMr1 = 17,
        Kitkat = 19,
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
        R = 30
    }

    public static class Build
    {
        public static string Manufacturer { get; set; } = "Headless";
        public static string Model { get; set; } = "Console Device";
        public static string Device { get; set; } = "headless";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.R;
            public static string Release { get; set; } = "11";
        }
    }

    public static class SystemClock
    {
        /// <summary>
        /// Counts from this class's first use, not from device boot as Android's uptime does.
        /// </summary>
        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        public static long UptimeMillis() => Clock.ElapsedMilliseconds;
    }

    /// <summary>
    /// The message loop of a thread. Messages run in due order; a message posted without delay
    /// runs after those already due. Messages marked as background (the later ticks of a repeating
    /// timer) do not keep the loop from counting as idle.
    /// </summary>
    public sealed class Looper
    {
        private sealed class Message
        {
            public long Due;
            public long Seq;
            public Action Action;
            public object Token;
            public bool Background;
        }

        [ThreadStatic]
        private static Looper _current;

        private readonly object _lock = new object();
        private readonly List<Message> _queue = new List<Message>();
        private long _seq;
        private bool _quit;
        private bool _running;

        private Looper()
        {
            Thread = Thread.CurrentThread;
            SynchronizationContext = new LooperSynchronizationContext(this);
        }

        public static Looper MainLooper { get; private set; }

        public Thread Thread { get; }

        public SynchronizationContext SynchronizationContext { get; }

        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        public static Looper MyLooper() => _current;

        public static void Prepare()
        {
            // A second Prepare on a thread silently replaces its looper, and PrepareMainLooper may
            // run twice; Android throws in both cases.
            _current = new Looper();
            SynchronizationContext.SetSynchronizationContext(_current.SynchronizationContext);
        }

        public static void PrepareMainLooper()
        {
            Prepare();
            MainLooper = _current;
        }

        /// <summary>Exceptions that escape a callback are written to stderr; the loop goes on.</summary>
        public static void Loop()
        {
            // Without Prepare on this thread looper is null and the loop fails with a
            // NullReferenceException, where Android throws a RuntimeException saying Prepare was
            // not called.
            var looper = _current;
            while (true)
            {
                Message next = null;
                lock (looper._lock)
                {
                    while (!looper._quit)
                    {
                        var now = SystemClock.UptimeMillis();
                        if (looper._queue.Count > 0 && looper._queue[0].Due <= now)
                        {
                            next = looper._queue[0];
                            looper._queue.RemoveAt(0);
                            looper._running = true;
                            break;
                        }
                        var wait = looper._queue.Count > 0 ? (int)Math.Min(looper._queue[0].Due - now, 1000) : 1000;
                        Monitor.Wait(looper._lock, wait);
                    }
                    if (looper._quit)
                    {
                        return;
                    }
                }

                // Android lets such an exception end the process; here it is only logged.
                try
                {
                    next.Action();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Unhandled exception on the main thread: " + e);
                }
                finally
                {
                    looper.AfterMessage?.Invoke();
                    lock (looper._lock)
                    {
                        looper._running = false;
                    }
                }
            }
        }

        /// <summary>Raised on the loop's thread after each message has run.</summary>
        public event Action AfterMessage;

        public void Quit()
        {
            lock (_lock)
            {
                _quit = true;
                Monitor.PulseAll(_lock);
            }
        }

        public void Post(Action action, long delayMillis = 0, object token = null, bool background = false)
        {
            lock (_lock)
            {
                var message = new Message
                {
                    Due = SystemClock.UptimeMillis() + Math.Max(0, delayMillis),
                    Seq = _seq++,
                    Action = action,
                    Token = token ?? action,
                    Background = background
                };
                var index = _queue.FindIndex(m => m.Due > message.Due);
                _queue.Insert(index < 0 ? _queue.Count : index, message);
                Monitor.PulseAll(_lock);
            }
        }

        public void Remove(object token)
        {
            lock (_lock)
            {
                _queue.RemoveAll(m => Equals(m.Token, token));
            }
        }

        /// <summary>
        /// True when no callback runs and no foreground message is due within <paramref name="soon"/>.
        /// </summary>
        public bool IsIdle(TimeSpan soon)
        {
            lock (_lock)
            {
                var limit = SystemClock.UptimeMillis() + (long)soon.TotalMilliseconds;
                return !_running && !_queue.Exists(m => !m.Background && m.Due <= limit);
            }
        }
    }

    public sealed class LooperSynchronizationContext : SynchronizationContext
    {
        public LooperSynchronizationContext(Looper looper)
        {
            Looper = looper;
        }

        public Looper Looper { get; }

        public override void Post(SendOrPostCallback d, object state) => Looper.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Looper.IsCurrentThread)
            {
                d(state);
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Looper.Post(() =>
                {
                    try { d(state); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
            {
                throw error;
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }
}
