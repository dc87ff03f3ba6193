/*
 * Settings screen for the domain, the timeline interval, the maintenance appointment flag and
 * logout. Domain and interval are read from the settings adapter at construction, and the
 * maintenance flag on its first read. Choices are made through action sheets: a picked interval is
 * written back to the adapter, and a new domain is applied through the auth service. Changing the
 * maintenance flag stores it and flushes the appointments cache, and logout ends on the login
 * page.
 */
#region

using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Services.Appointments;
using ValsaVio.Core.Services.UserAuth;
using ValsaVio.Core.ViewModels.UserAuth;

#endregion

namespace ValsaVio.Core.ViewModels.Settings
{
    [Preserve(AllMembers = true)]
    public class SettingsViewModel : ViewModelBase
    {
        private readonly IUserAuthService _userAuthService;
        private readonly IAppointmentsCacheService _weeklyCacheService;
        private readonly ISettingsAdapter _settingsAdapter;

        private string _selectedDomain;
        private TimeSpan _selectedInterval;
        /// <summary>
        /// Null means the value has not yet been read from settings.
        /// </summary>
        private bool? _showMaintenanceAppointments;

        public string SelectedDomain
        {
            get => _selectedDomain;
            set => SetProperty(ref _selectedDomain, value);
        }

        public TimeSpan SelectedInterval
        {
            get => _selectedInterval;
            set => SetProperty(ref _selectedInterval, value);
        }

        public bool ShowMaintenanceAppointments
        {
            get
            {
                // The first read caches the adapter value, so later reads do not see changes made
                // to the adapter elsewhere.
                if (_showMaintenanceAppointments == null)
                {
                    _showMaintenanceAppointments = _settingsAdapter.ShowMaintenanceAppointments;
                }

                return _showMaintenanceAppointments.Value;
            }
            set
            {
                // Only a real change is stored and flushes the cache; the flush is not awaited, so
                // the setter returns before it finishes.
                if (SetProperty(ref _showMaintenanceAppointments, value))
                {
                    _settingsAdapter.ShowMaintenanceAppointments = value;
                    _weeklyCacheService.FlushCacheAsync();
                }
            }
        }

        public ICommand SelectIntervalCommand => _selectIntervalCommand ??
                                                 (_selectIntervalCommand =
                                                     new MvxAsyncCommand(SelectIntervalAsync));

        private ICommand _selectIntervalCommand;

        public ICommand SelectDomainCommand => _selectDomainCommand ??
                                               (_selectDomainCommand =
                                                   new MvxAsyncCommand(SelectDomainAsync));

        private ICommand _selectDomainCommand;

        public ICommand LogOutCommand => _logOutCommand ??
                                         (_logOutCommand =
                                             new MvxAsyncCommand(LogOutAsync));

        private ICommand _logOutCommand;

        public string AppVersion { get; }

        public SettingsViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter,
            IAppInfoAdapter appInfoAdapter, ISettingsAdapter settingsAdapter,
            IUserAuthService userAuthService, IAppointmentsCacheService weeklyCacheService,
            IExtendedUserDialogs dialogs, IMvxNavigationService navigationService,
            ILoggerFactory loggerFactory)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _userAuthService = userAuthService;
            _weeklyCacheService = weeklyCacheService;
            _settingsAdapter = settingsAdapter;
            _selectedDomain = settingsAdapter.SeldenorDomain;
            _selectedInterval = settingsAdapter.TimelineInterval;
            AppVersion = appInfoAdapter.AppVersion;
        }

        private async Task SelectDomainAsync()
        {
            IsBusy = true;

            // The auth service supplies the domain list to this callback, which returns the picked
            // name, or null when Cancel is chosen.
            var pickResult = await _userAuthService.UpdateDomainAsync(async domains =>
            {
                var domain = await Dialogs.ActionSheetAsync(Resources["SettingsPageTitlePickDomain"],
                    Resources["SettingsPageButtonCancel"], null, null, domains.ToArray());

                return (domain == Resources["SettingsPageButtonCancel"]) ? default(string) : domain;
            });

            // When the domain and the error are both empty, as after a cancel, nothing changes and
            // no message appears.
            if (!string.IsNullOrEmpty(pickResult.Domain))
            {
                SelectedDomain = pickResult.Domain;
            }
            else if (!string.IsNullOrEmpty(pickResult.Error))
            {
                ShowError(
                    string.Format(Resources["SettingsPageErrorCannotUpdateDomain"], pickResult.Error));
            }

            IsBusy = false;
        }

        private async Task SelectIntervalAsync()
        {
            IsBusy = true;
            // The only choices offered are one, two and four hours.
            var intervals = new[]
                {TimeSpan.FromHours(1), TimeSpan.FromHours(2), TimeSpan.FromHours(4)};

            // Each interval is shown in h:mm form, e.g. two hours as "2:00", and ParseExact below
            // reads the same format back.
            var selection = await Dialogs.ActionSheetAsync(Resources["SettingsPageTitlePickInterval"],
                Resources["SettingsPageButtonCancel"], null, null,
                intervals.Select(i => i.ToString(@"h\:mm")).ToArray());

            // Cancel is detected by comparing against the localized button text.
            if (selection == Resources["SettingsPageButtonCancel"])
            {
                IsBusy = false;
                return;
            }

            // The parsed value is stored in the settings adapter and then assigned to
            // SelectedInterval, so both hold the same interval.
            SelectedInterval = _settingsAdapter.TimelineInterval =
                TimeSpan.ParseExact(selection, @"h\:mm", null);
            IsBusy = false;
        }

        private async Task LogOutAsync()
        {
            Log.LogDebug("Logging out...");

            Dialogs.ShowLoading(Resources["SettingsPageDialogLoggingOut"]);
            // Task.Run awaits the task that LogOutAsync returns, so the loading dialog stays up
            // until logout completes, and navigation to login happens only after that.
            await Task.Run(() => _userAuthService.LogOutAsync());
            Dialogs.HideLoading();
            await this.NavigateAsync<LoginViewModel>();
        }
    }
}
