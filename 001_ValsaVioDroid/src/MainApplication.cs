/*
 * Starts app-wide libraries when Android creates the application object, before any activity runs:
 * crash reporting, dialogs, cached image rendering and Xamarin.Essentials. Each of them is handed
 * the application or initialized globally.
 */
using System;
using Android.App;
using Android.Runtime;
using FFImageLoading.Forms.Platform;
using Mindscape.Raygun4Net;
using Acr.UserDialogs;
using Xamarin.Essentials;

namespace ValsaVio.Droid
{
    [MvvmCross.Preserve(AllMembers = true)]
    [Application(
        Debuggable = false,
        Theme = "@style/AppTheme",
        Icon = "@mipmap/ic_launcher",
        RoundIcon = "@mipmap/ic_launcher_round",
        Label = "@string/app_name",
        ResizeableActivity = true,
        AllowBackup = true,
        UsesCleartextTraffic = true
    )]
    public class MainApplication : Application
    {
        private void InitRaygun()
        {
            RaygunClient.Initialize("YOUR_RAYGUN_API_KEY").AttachCrashReporting();
        }

        private void InitAcrDialogs()
        {
            UserDialogs.Init(this);
        }

        private void InitFFImageLoading()
        {
            CachedImageRenderer.Init(true);
        }

        private void InitEssentials()
        {
            Platform.Init(this);
        }

        /// <summary>
        /// Xamarin.Android calls this constructor when it creates the managed wrapper for the
        /// Java-side application object.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            
        }

        public override void OnCreate()
        {
            base.OnCreate();
            
            // Crash reporting is attached first, so it is already active while the other
            // initializers run.
            InitRaygun();
            InitAcrDialogs();
            InitFFImageLoading();
            InitEssentials();
        }
    }
}
