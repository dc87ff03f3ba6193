// The phone that runs the app: one UI thread pumping Android's main looper, the start sequence
// (MainApplication, then FormsActivity with its lifecycle), and the wait until the app is idle.
// Screen.cs prints what it shows; Finger.cs is the input.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms.Platform.Android;

namespace ValsaVio.AndroidHost
{
    public sealed partial class Phone : IDisposable
    {
        private static readonly TimeSpan IdleCap = TimeSpan.FromSeconds(10);
        private Looper _looper;
        private FormsAppCompatActivity _activity;
        private int _poolBaseline;

        /// <summary>The culture the device runs in: de-DE unless LANG names another (e.g. en_US.UTF-8).</summary>
        public static CultureInfo DeviceCulture()
        {
            var lang = Environment.GetEnvironmentVariable("LANG")?.Split('.')[0].Replace('_', '-');
            if (string.IsNullOrEmpty(lang) || lang == "C" || lang == "POSIX")
            {
                return new CultureInfo("de-DE");
            }
            try { return new CultureInfo(lang); }
            catch (CultureNotFoundException) { return new CultureInfo("de-DE"); }
        }

        /// <summary>Starts the app on a phone (360dp wide) or a tablet (1280×720dp) with its data in <paramref name="dataDir"/>.</summary>
        public static Phone Start(string dataDir, bool tablet = false)
        {
            Environment.SetEnvironmentVariable("VALSAVIO_DATA_DIR", Path.GetFullPath(dataDir));
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = DeviceCulture();
            var resources = Android.Content.Res.Resources.System;
            resources.Configuration.ScreenWidthDp = tablet ? 1280 : 360;
            resources.Configuration.ScreenHeightDp = tablet ? 720 : 640;
            resources.Configuration.SmallestScreenWidthDp = tablet ? 720 : 360;
            resources.DisplayMetrics.WidthPixels = (int)(resources.Configuration.ScreenWidthDp * resources.DisplayMetrics.Density);
            resources.DisplayMetrics.HeightPixels = (int)(resources.Configuration.ScreenHeightDp * resources.DisplayMetrics.Density);
            HttpWatch.Install();

            var phone = new Phone();
            phone._poolBaseline = Enumerable.Range(0, 5).Min(_ => { Thread.Sleep(10); return BusyPoolThreads(); });
            using (var ready = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    Looper.PrepareMainLooper();
                    phone._looper = Looper.MyLooper();
                    ready.Set();
                    Looper.Loop();
                }) { IsBackground = true, Name = "main" };
                thread.Start();
                ready.Wait();
            }
            phone.OnUi(phone.StartApp);
            phone.WaitForIdle();
            return phone;
        }

        /// <summary>What Android does when the user opens the app. The only place that names the app's types.</summary>
        private void StartApp()
        {
            Android.App.Dialog.DismissAll();
            Android.Widget.Toast.ClearShowing();
            while (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            }
            var application = (Android.App.Application)Activator.CreateInstance(
                Type.GetType("ValsaVio.Droid.MainApplication, ValsaVio.Droid", true),
                IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            _activity = (FormsAppCompatActivity)Activator.CreateInstance(Type.GetType("ValsaVio.Droid.FormsActivity, ValsaVio.Droid", true));
            _activity.PerformCreate(null);
            _activity.PerformStart();
            _activity.PerformResume();
        }

        public FormsAppCompatActivity Activity => _activity;

        /// <summary>Runs <paramref name="action"/> on the UI thread and waits for it.</summary>
        public void OnUi(Action action) => _looper.SynchronizationContext.Send(_ => action(), null);

        public T OnUi<T>(Func<T> func)
        {
            var result = default(T);
            OnUi(() => { result = func(); });
            return result;
        }

        /// <summary>
        /// Idle: the UI looper has nothing due within 2 s (repeating animation ticks aside), no HTTP
        /// request is open and no thread-pool work is queued or running — three checks in a row,
        /// 10 ms apart. Gives up after 10 s and returns false.
        /// </summary>
        public bool WaitForIdle()
        {
            var clock = Stopwatch.StartNew();
            var quiet = 0;
            while (clock.Elapsed < IdleCap)
            {
                _poolBaseline = Math.Min(_poolBaseline, BusyPoolThreads());
                var idle = _looper.IsIdle(TimeSpan.FromSeconds(2)) && HttpWatch.InFlight == 0
                    && ThreadPool.PendingWorkItemCount == 0 && BusyPoolThreads() <= _poolBaseline;
                quiet = idle ? quiet + 1 : 0;
                if (quiet >= 3)
                {
                    return true;
                }
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>Thread-pool threads running work (those busy before the app started, e.g. a test runner's, are the baseline).</summary>
        private static int BusyPoolThreads()
        {
            ThreadPool.GetMaxThreads(out var max, out _);
            ThreadPool.GetAvailableThreads(out var available, out _);
            return max - available;
        }

        public void Dispose()
        {
            if (_activity != null)
            {
                OnUi(() =>
                {
                    _activity.PerformPause();
                    _activity.PerformStop();
                    _activity.PerformDestroy();
                });
            }
            _looper.Quit();
        }

        /// <summary>Counts the HTTP requests under way (any HttpClient), so idle waits for their answers.</summary>
        private sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            private static int _inFlight;
            private static bool _installed;

            public static int InFlight => Volatile.Read(ref _inFlight);

            public static void Install()
            {
                if (!_installed)
                {
                    _installed = true;
                    DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
                }
            }

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(this);
                }
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                {
                    Interlocked.Increment(ref _inFlight);
                }
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                {
                    Interlocked.Decrement(ref _inFlight);
                }
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }
    }
}
