/*
 * Registers the app's adapters and services as lazily built singletons in the MvvmCross container,
 * then picks the first screen from the stored login state. The three private properties resolve
 * from that container, so Initialize reads them only after every registration has run. If the user
 * is authenticated, the exception reporter gets the saved user id and full name and the app starts
 * on MainViewModel. Otherwise the reporter's user info is cleared and the app starts on
 * LoginViewModel. The start is wrapped in ExtendedAppStart, which skips navigating to the first
 * view model again once that has already completed.
 */
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.Navigation;

using Xamarin.Essentials.Implementation;

using ValsaVio.Core.Adapters;
using ValsaVio.Core.Services.Appointments;
using ValsaVio.Core.Services.API;
using ValsaVio.Core.Services.UserAuth;
using ValsaVio.Core.ViewModels.Main;
using ValsaVio.Core.ViewModels.UserAuth;
using ValsaVio.Core.ViewModels;
using ValsaVio.Core.Helpers;

using Acr.UserDialogs;

using Xamarin.Essentials.Interfaces;

using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace ValsaVio.Core
{
    
    [Preserve(AllMembers = true)]
    public class App : MvxApplication
    {
        /// <summary>
        /// Each read calls the container again rather than keeping a reference, so it works only
        /// for types already registered by Initialize.
        /// </summary>
        private IExceptionReporterAdapter ExceptionReporterAdapter => Mvx.IoCProvider.Resolve<IExceptionReporterAdapter>();
        private IUserAuthService UserAuthService => Mvx.IoCProvider.Resolve<IUserAuthService>();
        private ISettingsAdapter SettingsAdapter => Mvx.IoCProvider.Resolve<ISettingsAdapter>();

        /// <summary>
        /// A lazy registration builds nothing until the type is first resolved, and its
        /// dependencies are resolved then. Registration order therefore matters only up to the
        /// authentication check, which resolves IUserAuthService and everything it depends on.
        /// </summary>
        public override void Initialize()
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPreferences, PreferencesImplementation>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISecureStorage, SecureStorageImplementation>();
            
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IInMemorySettings, Helpers.InMemorySettings>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISettingsAdapter, SettingsAdapter>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISeldenorUriBuilder, SeldenorUriBuilder>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IJsonConverterService, JsonConverterService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IHttpClientService, HttpClientService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IApiService, ApiService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILicenseValidationService, LicenseValidationService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISeldenorBackendConfigurationProvider, SeldenorBackendConfigurationProvider>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISeldenorWebApiClientIdProvider, SeldenorWebApiClientIdProvider>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISeldenorDomainService, SeldenorDomainService>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IUserAuthService, UserAuthService>();

            // Services
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAppointmentsCacheService, AppointmentsCacheService>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAbsencesService, AbsencesService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAppointmentsService, AppointmentsService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IEventsService, EventsService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IExternalServicesService, ExternalServicesService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IInventoryService, InventoryService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IStaffService, StaffService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IConstructionSitesService, ConstructionSitesService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IGroupsService, GroupsService>();

            // Resolving UserAuthService here is the first point that can construct registered
            // services, so any service it needs must be registered above this line.
            if (UserAuthService.IsAuthenticated)
            {
                ExceptionReporterAdapter.SetUserInfo(SettingsAdapter.UserId, SettingsAdapter.UserFullName);
                
                RegisterStartViewModel<MainViewModel>();
            }
            else
            {
                ExceptionReporterAdapter.RemoveUserInfo();
                
                RegisterStartViewModel<LoginViewModel>();
            }
        }
        
        /// <summary>
        /// Routes every start view model through ExtendedAppStart instead of the default app start.
        /// </summary>
        void RegisterStartViewModel<TViewModel>() where TViewModel : IMvxViewModel
        {
            RegisterCustomAppStart<ExtendedAppStart<TViewModel>>();
        }
    }
    
    /// <summary>
    /// An app start that navigates to TViewModel once per instance; later calls return without
    /// navigating.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ExtendedAppStart<TViewModel> : MvxAppStart<TViewModel> where TViewModel : IMvxViewModel
    {
        /// <summary>
        /// Set only after the base navigation has finished, so it guards calls made after a
        /// completed first navigation.
        /// </summary>
        private bool Loaded { get; set; }
        
        public ExtendedAppStart(IMvxApplication application, IMvxNavigationService navigationService)
            : base(application, navigationService)
        {
        }
        
        /// <summary>
        /// If the base navigation throws, Loaded stays false and the next call tries again.
        /// </summary>
        protected override async Task NavigateToFirstViewModel(object hint = null)
        {
            if (Loaded)
            {
                return;
            }

            await base.NavigateToFirstViewModel(hint);
            
            Loaded = true;
        }
    }
}
