/*
 * Builds the main menu from the license flags in settings, keeps a single entry selected and maps
 * each menu type to the view model it opens. The constructor creates the entries, Initialize
 * selects the first, and PostInitialize or RefreshMenuCommand may insert a Groups entry just
 * before Settings once the domain service reports the feature. ActivateMenuItem moves the
 * selection and can navigate, while UpdateSelectedPage works backwards from a shown view model so
 * the highlight follows navigation started elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Services.API;
using ValsaVio.Core.ViewModels.Calendar;
using ValsaVio.Core.ViewModels.Settings;

namespace ValsaVio.Core.ViewModels.Main
{
    [Preserve(AllMembers = true)]
    public class MainMenuViewModel : ViewModelBase
    {
        private readonly ISeldenorDomainService _seldenorDomainService;
        private readonly ISettingsAdapter _settingsAdapter;

        public readonly ObservableCollection<MainMenuItemViewModel> _menuItems;
        /// <summary>
        /// Holds every Types value, including Groups, which only joins the list later, so a lookup
        /// for any entry in the list finds a page.
        /// </summary>
        private readonly IDictionary<MainMenuItemViewModel.Types, Type> _menuViewModels;

        public ObservableCollection<MainMenuItemViewModel> MenuItems => _menuItems;

        public string Username => _settingsAdapter.UserFullName;

        public string Email => _settingsAdapter.UserId;

        public IMvxCommand RefreshMenuCommand => _refreshMenuCommand ??
                                                 (_refreshMenuCommand =
                                                     new ExtendedMvxAsyncCommand(RefreshMenuItemsAsync));

        private IMvxCommand _refreshMenuCommand;

        public MainMenuViewModel(ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter, IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService, ILoggerFactory loggerFactory,
            ISeldenorDomainService seldenorDomainService, ISettingsAdapter settingsAdapter)
            : base(localeAdapter, deviceInfoAdapter, dialogs,
                  navigationService, loggerFactory)
        {
            _seldenorDomainService = seldenorDomainService;
            _settingsAdapter = settingsAdapter;

            _menuItems = new ObservableCollection<MainMenuItemViewModel>();

            // Insertion order is menu order, and Settings is always added last, so the list is
            // never empty. Example: a calendar license alone gives Calendar, Staff,
            // ContructionSites, Absence, Settings.
            if (_settingsAdapter.HasCalendarLicense)
            {
                _menuItems.Add(new MainMenuItemViewModel(LocaleAdapter, DeviceInfoAdapter, MainMenuItemViewModel.Types.Calendar));
                _menuItems.Add(new MainMenuItemViewModel(LocaleAdapter, DeviceInfoAdapter, MainMenuItemViewModel.Types.Staff));
                _menuItems.Add(new MainMenuItemViewModel(LocaleAdapter, DeviceInfoAdapter, MainMenuItemViewModel.Types.ContructionSites));
                _menuItems.Add(new MainMenuItemViewModel(LocaleAdapter, DeviceInfoAdapter, MainMenuItemViewModel.Types.Absence));
            }

            if (_settingsAdapter.HasCatalogLicense)
            {
                _menuItems.Add(new MainMenuItemViewModel(LocaleAdapter, DeviceInfoAdapter, MainMenuItemViewModel.Types.Inventory));
            }

            _menuItems.Add(new MainMenuItemViewModel(LocaleAdapter, DeviceInfoAdapter, MainMenuItemViewModel.Types.Settings));

            _menuViewModels = new Dictionary<MainMenuItemViewModel.Types, Type>
            {
                {MainMenuItemViewModel.Types.Settings, typeof(SettingsViewModel) },
                {MainMenuItemViewModel.Types.Calendar, typeof(CalendarViewModel) },
                {MainMenuItemViewModel.Types.Absence, typeof(AbsencesViewModel) },
                {MainMenuItemViewModel.Types.Inventory, typeof(InventoryViewModel) },
                {MainMenuItemViewModel.Types.Staff, typeof(StaffViewModel) },
                {MainMenuItemViewModel.Types.ContructionSites, typeof(ConstructionSitesViewModel) },
                {MainMenuItemViewModel.Types.Groups, typeof(GroupsViewModel) }
            };
        }

        /// <summary>
        /// First throws InvalidOperationException when the type has no entry, such as Groups before
        /// it is inserted or Inventory without a catalog license.
        /// </summary>
        private MainMenuItemViewModel GetMenuItem(MainMenuItemViewModel.Types type)
        {
            return _menuItems.First(mi => mi.Type == type);
        }

        public void ActivateMenuItem(MainMenuItemViewModel.Types type, bool andNavigate)
        {
            // The work runs inside MvxNotifyTask, so this method returns at once and callers do
            // not wait for navigation.
            MvxNotifyTask.Create(async () => {
                var menuItem = GetMenuItem(type);
                // An already selected entry ends the call here, so no navigation happens even when
                // andNavigate is true.
                if (menuItem.IsSelected)
                {
                    return;
                }

                // Clearing every other selection first keeps at most one entry selected.
                foreach (var mi in _menuItems)
                {
                    if (mi.IsSelected)
                    {
                        mi.IsSelected = false;
                    }
                }

                menuItem.IsSelected = true;

                if (andNavigate)
                {
                    await NavigationService.Navigate(_menuViewModels[type]);
                }

            });
            }

        public override Task Initialize()
        {
            // Selects the first entry without navigating; this relies on the constructor always
            // adding Settings.
            _menuItems.First().IsSelected = true;

            return base.Initialize();
        }

        public override Task PostInitialize()
        {
            return RefreshMenuItemsAsync();
        }

        private async Task RefreshMenuItemsAsync()
        {
            // Groups is only offered with a catalog license, and the check below keeps repeated
            // refreshes from adding it twice.
            if (_settingsAdapter.HasCatalogLicense)
            {
                if (_menuItems.Any(next => next.Type == MainMenuItemViewModel.Types.Groups))
                {
                    // already shown
                    return;
                }

                if (await _seldenorDomainService.IsAppointmentGroupsFeatureAvailableAsync())
                {
                    var settingsMenuItem = _menuItems.First(next => next.Type == MainMenuItemViewModel.Types.Settings);
                    // Inserting at the Settings index places Groups directly before it. Example:
                    // Inventory, Settings becomes Inventory, Groups, Settings.
                    _menuItems.Insert(_menuItems.IndexOf(settingsMenuItem), new MainMenuItemViewModel(LocaleAdapter, DeviceInfoAdapter, MainMenuItemViewModel.Types.Groups));
                }
            }
        }

        public void UpdateSelectedPage(IMvxViewModel vm)
        {
            // Matches the exact runtime type; First throws when that type is not in the map.
            // Passing false moves only the highlight, because the page is already shown.
            var type = _menuViewModels.First(next => next.Value == vm.GetType()).Key;
            ActivateMenuItem(type, false);
        }
    }
}
