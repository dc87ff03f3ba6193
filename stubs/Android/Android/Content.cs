// Stands in for Mono.Android's Android.Content (Context), Android.Content.Res (Resources,
// Configuration: the screen this device has) and Android.Content.PM (manifest flags, package info).
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content.PM;
using Android.Content.Res;
using Android.Util;
using Android.Views.InputMethods;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";

        private static readonly InputMethodManager InputMethods = new InputMethodManager();
        private static readonly App.NotificationManager Notifications = new App.NotificationManager();

        public Context()
        {
        }

        public Context(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// Every context returns the one shared system Resources here, while on Android a context
        /// returns its app's own resources and Resources.System holds only the framework's.
        /// </summary>
        public virtual Resources Resources => Resources.System;

        public virtual Context ApplicationContext => App.Application.Context;

        /// <summary>
        /// The app's private data folder: $VALSAVIO_DATA_DIR, else valsavio-data under the temp
        /// folder. Created on first use.
        /// </summary>
        public virtual Java.IO.File DataDir
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("VALSAVIO_DATA_DIR");
                return Folder(string.IsNullOrEmpty(dir) ? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "valsavio-data") : dir);
            }
        }

        public virtual Java.IO.File FilesDir => Folder(System.IO.Path.Combine(DataDir.AbsolutePath, "files"));

        public virtual Java.IO.File CacheDir => Folder(System.IO.Path.Combine(DataDir.AbsolutePath, "cache"));

        private static Java.IO.File Folder(string path)
        {
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        /// <summary>The app's package name: its assembly name, lower case.</summary>
        public virtual string PackageName => App.Application.Context.GetType().Assembly.GetName().Name.ToLowerInvariant();

        public virtual PackageManager PackageManager { get; } = new PackageManager();

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case InputMethodService: return InputMethods;
                case NotificationService: return Notifications;
                default: return null;
            }
        }
    }
}

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2
    }

    public class Configuration : Java.Lang.Object
    {
        public int SmallestScreenWidthDp { get; set; } = 360;
        public int ScreenWidthDp { get; set; } = 360;
        public int ScreenHeightDp { get; set; } = 640;
        public Orientation Orientation => ScreenWidthDp > ScreenHeightDp ? Orientation.Landscape : Orientation.Portrait;
    }

    public class Resources : Java.Lang.Object
    {
        /// <summary>The device's screen; the host sets its size before the app starts.</summary>
        public static Resources System { get; } = new Resources();

        public Configuration Configuration { get; } = new Configuration();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        private static readonly Dictionary<string, int> DimensionsDp = new Dictionary<string, int>
        {
            { "status_bar_height", 24 },
            { "navigation_bar_height", 48 },
            { "navigation_bar_width", 48 }
        };

        private static readonly List<string> Identifiers = new List<string>(DimensionsDp.Keys);

        /// <summary>Knows the system's bar dimensions ("dimen", "android"); 0 for anything else.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            return defType == "dimen" && defPackage == "android" && DimensionsDp.ContainsKey(name)
                ? 0x01050000 + Identifiers.IndexOf(name)
                : 0;
        }

        public int GetDimensionPixelSize(int id)
        {
            var index = id - 0x01050000;
            if (index < 0 || index >= Identifiers.Count)
            {
                throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            }
            return (int)Math.Round(DimensionsDp[Identifiers[index]] * DisplayMetrics.Density);
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1,
        Mnc = 2,
        Locale = 4,
        Touchscreen = 8,
        Keyboard = 16,
        KeyboardHidden = 32,
        Navigation = 64,
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
        Density = 4096
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    [Flags]
    public enum PackageInfoFlags
    {
        None = 0
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public long LongVersionCode { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// The app's version as its manifest would give it: the version of the assembly that holds
        /// the Application class.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // packageName is only copied into the result and flags are ignored, while Android
            // looks the package up and throws NameNotFoundException when it is not installed.
            // Version 2.3.4 gives code 20000 + 300 + 4 = 20304; the 1.0 fallback has Build -1,
            // clamped to 0, giving 10000.
            var assembly = App.Application.Context.GetType().Assembly;
            var version = assembly.GetName().Version ?? new Version(1, 0);
            var informational = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = informational?.Split('+')[0] ?? version.ToString(3),
                LongVersionCode = version.Major * 10000 + version.Minor * 100 + Math.Max(0, version.Build)
            };
        }
    }
}
