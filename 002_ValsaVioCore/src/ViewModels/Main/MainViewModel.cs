/*
 * Entry view model that, on its first appearance, opens the main menu and then one start page
 * chosen by license: calendar, otherwise inventory, otherwise settings. The flag makes later
 * appearances skip this navigation.
 */
using System;
using Acr.UserDialogs;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Services.Appointments;
using ValsaVio.Core.Services.UserAuth;
using ValsaVio.Core.ViewModels.Calendar;
using ValsaVio.Core.ViewModels.Settings;

namespace ValsaVio.Core.ViewModels.Main
{
    [Preserve(AllMembers = true)]
    public class MainViewModel : ViewModelBase
    {
        private readonly ISettingsAdapter _settingsAdapter;

        private bool _isFirstAppearing;

        public MainViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter,
                             IExtendedUserDialogs dialogs, IMvxNavigationService navigationService,
                             ISettingsAdapter settingsAdapter, ILoggerFactory loggerFactory)
                            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _settingsAdapter = settingsAdapter;
            _isFirstAppearing = true;
        }

        private void RequestMasterDetail()
        {
            // Both navigations run in order inside MvxNotifyTask, the menu before the start page.
            MvxNotifyTask.Create(async () =>
            {
                await this.NavigateAsync<MainMenuViewModel>();
                // Uses the same license order as MainMenuViewModel's constructor, so the start
                // page matches the first menu entry, which Initialize selects.
                if (_settingsAdapter.HasCalendarLicense)
                {
                    await this.NavigateAsync<CalendarViewModel>();
                }
                else if (_settingsAdapter.HasCatalogLicense)
                {
                    await this.NavigateAsync<InventoryViewModel>();
                }
                else
                {
                    await this.NavigateAsync<SettingsViewModel>();
                }
                });
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            if (_isFirstAppearing)
            {
                // Cleared before navigation starts, so an appearance during that navigation does
                // not begin it again.
                _isFirstAppearing = false;
                RequestMasterDetail();
            }
        }
    }
}
