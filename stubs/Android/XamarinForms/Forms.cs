// Stands in for the Android part of Xamarin.Forms (Xamarin.Forms.Platform.Android): Forms.Init
// and the platform services it gives Device (main-thread dispatch on the UI looper, timers, named
// font sizes, native sizes), the device info and idiom, the system resources, and pixel
// conversion.
using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static bool _providersRegistered;

        public static bool IsInitialized { get; private set; }

        public static Context Context { get; private set; }

        /// <summary>
        /// Main-thread work goes to the synchronization context current when Init runs (the UI
        /// looper's); the idiom is Tablet from a smallest screen width of 600dp.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            var context = SynchronizationContext.Current ?? global::Android.App.Application.SynchronizationContext;
            Device.PlatformServices = new AndroidPlatformServices(context, Thread.CurrentThread);
            Device.Info = new AndroidDeviceInfo(activity);
            Device.SetIdiom(activity.Resources.Configuration.SmallestScreenWidthDp >= 600 ? TargetIdiom.Tablet : TargetIdiom.Phone);
            if (!_providersRegistered)
            {
                DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
                _providersRegistered = true;
            }
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly SynchronizationContext _context;
        private readonly Thread _mainThread;

        public AndroidPlatformServices(SynchronizationContext context, Thread mainThread)
        {
            _context = context;
            _mainThread = mainThread;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != _mainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// This stub always reports the light theme. Xamarin.Forms on Android reads the device's
        /// night-mode setting to choose between light and dark.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _context.Post(_ => action(), null);

        public Ticker CreateTicker() => new LooperTicker(this);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            var text = new StringBuilder(hash.Length * 2);
            foreach (var b in hash)
            {
                text.Append(b.ToString("x2", CultureInfo.InvariantCulture));
            }
            return text.ToString();
        }

        /// <summary>Android's text sizes in sp (the material type scale).</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return typeof(Button).IsAssignableFrom(targetElementType) || typeof(Entry).IsAssignableFrom(targetElementType) ? 18 : 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
        }

        /// <summary>
        /// This stub always throws. Xamarin.Forms on Android returns a store for the app's private
        /// files.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("This device stand-in has no isolated storage.");

        /// <summary>
        /// This stub only writes the URI to stderr. Xamarin.Forms on Android starts an activity
        /// that views the URI, such as the browser.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.Error.WriteLine("[device] open " + uri);

        /// <summary>
        /// On the UI looper: the first tick is a foreground message, the repeats are background
        /// ones (a running animation does not keep the app from counting as idle).
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var delay = (long)interval.TotalMilliseconds;
            if (_context is LooperSynchronizationContext looperContext)
            {
                void Tick()
                {
                    if (callback())
                    {
                        looperContext.Looper.Post(Tick, delay, background: true);
                    }
                }
                looperContext.Looper.Post(Tick, delay);
                return;
            }
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }

        public void QuitApplication()
        {
            (Forms.Context as global::Android.App.Activity)?.Finish();
        }

        /// <summary>Native views are not measured here: every one asks for a small fixed size.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(Math.Min(100, widthConstraint), Math.Min(20, heightConstraint)));
        }

        private sealed class LooperTicker : Ticker
        {
            private readonly AndroidPlatformServices _services;
            private int _generation;

            public LooperTicker(AndroidPlatformServices services)
            {
                _services = services;
            }

            protected override void EnableTimer()
            {
                var generation = ++_generation;
                _services.StartTimer(TimeSpan.FromMilliseconds(16), () =>
                {
                    if (generation != _generation)
                    {
                        return false;
                    }
                    SendSignals(-1);
                    return true;
                });
            }

            protected override void DisableTimer() => _generation++;
        }
    }

    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        private readonly Context _context;

        public AndroidDeviceInfo(Context context)
        {
            _context = context;
            CurrentOrientation = context.Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape
                ? DeviceOrientation.Landscape
                : DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize =>
            new Size(_context.Resources.DisplayMetrics.WidthPixels, _context.Resources.DisplayMetrics.HeightPixels);

        public override Size ScaledScreenSize =>
            new Size(_context.Resources.Configuration.ScreenWidthDp, _context.Resources.Configuration.ScreenHeightDp);

        public override double ScalingFactor => _context.Resources.DisplayMetrics.Density;
    }

    /// <summary>What Application asks the platform for: its system styles (none here).</summary>
    public sealed class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    public static class ContextExtensions
    {
        public static double FromPixels(this Context context, double pixels) => pixels / context.Resources.DisplayMetrics.Density;

        public static float ToPixels(this Context context, double dp) => (float)(dp * context.Resources.DisplayMetrics.Density);
    }
}
