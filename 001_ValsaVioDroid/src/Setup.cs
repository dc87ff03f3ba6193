/*
 * Configures MvvmCross for the Android Forms app: the presenter, Serilog-backed logging, an
 * explicit view-model-to-page map and the platform adapters that shared code resolves through IoC.
 * Phone or tablet detail pages are chosen from the device's smallest screen width. One lazily
 * built RaygunAdapter backs the network stats, view stats and exception reporting interfaces. It
 * is created on first resolution, using the registered ILoggerFactory.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Forms.Platform;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Forms.Platforms.Android.Core;
using MvvmCross.Forms.Presenters;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Presenters;
using Seldenor.CheckBox.Android;
using Serilog;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.ViewModels.Calendar;
using ValsaVio.Core.ViewModels.Calendar.Details;
using ValsaVio.Core.ViewModels.Main;
using ValsaVio.Core.ViewModels.Settings;
using ValsaVio.Core.ViewModels.UserAuth;
using ValsaVio.Droid.Adapters;
using ValsaVio.Droid.Adapters.Dialogs;
using ValsaVio.Raygun;
using ValsaVio.UI.Pages.Calendar;
using ValsaVio.UI.Pages.Calendar.Details;
using ValsaVio.UI.Pages.Main;
using ValsaVio.UI.Pages.Settings;
using ValsaVio.UI.Pages.UserAuth;
using Serilog.Extensions.Logging;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace ValsaVio.Droid
{
    [Preserve(AllMembers = true)]
    public class Setup : MvxFormsAndroidSetup<Core.App, UI.App>
    {
        private RaygunAdapter _raygunAdapter;

        /// <summary>
        /// Created on first use, so ILoggerFactory is resolved only when an adapter is first
        /// needed. Every later call returns the same instance.
        /// </summary>
        private RaygunAdapter RaygunAdapter =>
            _raygunAdapter ?? (_raygunAdapter = new RaygunAdapter(Mvx.IoCProvider.Resolve<ILoggerFactory>()));
        
        /// <summary>
        /// The presenter is also registered as IMvxFormsViewPresenter, so code resolving that
        /// interface gets this same instance.
        /// </summary>
        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var presenter = new ExtendedMvxFormsAndroidViewPresenter(GetViewAssemblies(), FormsApplication);
            Mvx.IoCProvider.RegisterSingleton<IMvxFormsViewPresenter>(presenter);
            
            return presenter;
        }

        protected override ILoggerProvider CreateLogProvider() => new SerilogLoggerProvider();

        protected override ILoggerFactory CreateLogFactory()
        {
            // The global Serilog logger must be set before the factory is made, because a
            // SerilogLoggerFactory built without a logger writes through Log.Logger. Output goes
            // to the Android log from Debug level up.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .WriteTo.AndroidLog()
                .CreateLogger();

            return new SerilogLoggerFactory();
        }
        
        protected override IDictionary<Type, Type> InitializeLookupDictionary(IMvxIoCProvider ioCProvider)
        {
            // Dictionary.Add throws on a duplicate key, so the detail view models added below must
            // not also appear in this list.
            var viewModelsToViews = new Dictionary<Type, Type>
            {
                { typeof(LoginViewModel), typeof(LoginPage) },
                { typeof(MainViewModel), typeof(MainPage) },
                { typeof(RestorePasswordViewModel), typeof(RestorePasswordPage) },
                { typeof(MainMenuViewModel), typeof(MainMenuPage) },
                { typeof(SettingsViewModel), typeof(SettingsPage) },
                { typeof(CalendarViewModel), typeof(CalendarPage) },
                { typeof(NoteViewModel), typeof(NotePage) },
                { typeof(CalendarModeSelectorViewModel), typeof(CalendarModeSelectorPage) },
                { typeof(StatusViewModel), typeof(StatusPage) },
                { typeof(AbsencesViewModel), typeof(AbsencesPage) },
                { typeof(InventoryViewModel), typeof(InventoryPage) },
                { typeof(StaffViewModel), typeof(StaffPage) },
                { typeof(StaffCalendarViewModel), typeof(StaffCalendarPage) },
                { typeof(ConstructionSitesViewModel), typeof(ConstructionSitesPage) },
                { typeof(GroupsViewModel), typeof(GroupsPage) }
            };

            var configuration = ApplicationContext.Resources.Configuration;
            // Smallest width is the shorter screen side in dp and stays the same on rotation. For
            // example, a value of 800 selects the tablet pages and 360 selects the phone pages.
            if (configuration.SmallestScreenWidthDp >= 600) // Tablet
            {
                viewModelsToViews.Add(typeof(AppointmentDetailsViewModel), typeof(AppointmentDetailsTabletPage));
                viewModelsToViews.Add(typeof(InventoryDetailsViewModel), typeof(InventoryDetailsTabletPage));
                viewModelsToViews.Add(typeof(ConstructionSiteDetailsViewModel), typeof(ConstructionSiteDetailsTabletPage));
                viewModelsToViews.Add(typeof(GroupDetailsViewModel), typeof(GroupDetailsTabletPage));
            }
            else
            {
                viewModelsToViews.Add(typeof(AppointmentDetailsViewModel), typeof(AppointmentDetailsPhonePage));
                viewModelsToViews.Add(typeof(InventoryDetailsViewModel), typeof(InventoryDetailsPhonePage));
                viewModelsToViews.Add(typeof(ConstructionSiteDetailsViewModel), typeof(ConstructionSiteDetailsPhonePage));
                viewModelsToViews.Add(typeof(GroupDetailsViewModel), typeof(GroupDetailsPhonePage));
            }
            return viewModelsToViews;
        }

        protected override void InitializeFirstChance(IMvxIoCProvider ioCProvider)
        {
            base.InitializeFirstChance(ioCProvider);
                        
            CachedImageRenderer.Init(false);
            CheckBoxRenderer.Init();

            // RegisterType builds a new adapter on each resolution, unlike the lazy singletons
            // registered below.
            Mvx.IoCProvider.RegisterType<IDeviceInfoAdapter, DeviceInfoAdapter>();
            Mvx.IoCProvider.RegisterType<ILocaleAdapter, LocaleAdapter>();
            
            Mvx.IoCProvider.RegisterType<INativeHttpAdapter, NativeHttpAdapter>();
            // These factories all return the shared RaygunAdapter, so the three interfaces resolve
            // to one object.
            Mvx.IoCProvider.RegisterType<INetworkStatsAdapter>(() => RaygunAdapter);
            Mvx.IoCProvider.RegisterType<IViewStatsAdapter>(() => RaygunAdapter);
            Mvx.IoCProvider.RegisterType<IExceptionReporterAdapter>(() => RaygunAdapter);
                        
            Mvx.IoCProvider.RegisterType<IActivityIndicatorViewAdapter, ActivityIndicatorViewAdapter>();
            
            Mvx.IoCProvider.RegisterType<ILocalFileStorageAdapter,LocalFileStorageAdapter>();
            
            Mvx.IoCProvider.RegisterType<IAppInfoAdapter, AppInfoAdapter>();
            
            // Built on first resolution. The adapter receives a function rather than an activity,
            // so it reads Platform.CurrentActivity at the time of use and follows activity
            // changes.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IExtendedUserDialogs>(() =>
                new ExtendedUserDialogsAdapter(() => Platform.CurrentActivity));

            // A single connectivity implementation, created on first resolution and reused
            // afterwards.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IConnectivity>(() =>
                new Xamarin.Essentials.Implementation.ConnectivityImplementation());
        }
    }
}
