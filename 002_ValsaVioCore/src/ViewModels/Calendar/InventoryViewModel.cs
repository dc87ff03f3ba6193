/*
 * Lists the inventory items for one chosen calendar day and narrows them by a text filter,
 * alongside a suggestion list with one entry per name. AddWeeksAsync fetches items from the
 * inventory service on the first PostInitialize call, on every day change and on refresh. It
 * stores them in _allInventoryItems and calls PerformFilter, which derives InventoryItems and
 * TextFilterItems from that list and FilterText. Loads may overlap, so each one checks the chosen
 * day again after its await. While an item's details are open, IsDetailsOpened makes the
 * CalendarDate setter drop changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Helpers;
using ValsaVio.Core.Models.API;
using static ValsaVio.Core.Models.API.AppointmentsResponseModel;
using ValsaVio.Core.Models.Base;
using ValsaVio.Core.Services.Appointments;
using ValsaVio.Core.ViewModels.Calendar.Details;
using ValsaVio.Core.ViewModels.Calendar.Items;

namespace ValsaVio.Core.ViewModels.Calendar
{
    [Preserve(AllMembers = true)]
    public class InventoryViewModel : ViewModelBase
    {
        private readonly IInventoryService _inventoryService;

        private ICommand _refreshCommand;

        /// <summary>
        /// Forces a reload of the current day by passing refresh as true, while day changes and
        /// PostInitialize pass false.
        /// </summary>
        public ICommand RefreshCommand => _refreshCommand ??= new ExtendedMvxAsyncCommand(() => AddWeeksAsync(CalendarDate, true));

        private ICommand _selectInventoryCommand;

        public ICommand SelectInventoryCommand => _selectInventoryCommand ??
                                                  (_selectInventoryCommand = new ExtendedMvxAsyncCommand<InventoryItemViewModel>(OpenInventoryAsync));

        private IMvxCommand _selectFilterItemCommand;

        public IMvxCommand SelectFilterItemCommand => _selectFilterItemCommand ??
                                                      (_selectFilterItemCommand = new ExtendedMvxCommand<InventoryItemViewModel>(SelectFilter));

        private IMvxCommand _performInventoryFilterCommand;

        public IMvxCommand PerformInventoryFilterCommand => _performInventoryFilterCommand ??
                                                            (_performInventoryFilterCommand = new ExtendedMvxCommand(PerformFilter));

        private IMvxCommand _switchModeCommand;

        public IMvxCommand SwitchModeCommand => _switchModeCommand ??
                                                (_switchModeCommand = new ExtendedMvxAsyncCommand(SwitchModeAsync));

        /// <summary>
        /// Guards CalendarDate during OpenInventoryAsync: while it is true, no date change is
        /// stored or loaded.
        /// </summary>
        private bool IsDetailsOpened { get; set; }

        private DateTime _calendarDate;

        public DateTime CalendarDate
        {
            get => _calendarDate;
            set
            {
                // Dates pushed by the view while details are open are ignored, and
                // OpenInventoryAsync re-raises CalendarDate on return so the view resyncs.
                if (IsDetailsOpened) return;
                // Only the date part is compared, so a new time on the same day neither stores
                // anything nor triggers a load.
                if (_calendarDate.Date == value.Date) return;

                SetProperty(ref _calendarDate, value.Date);

                // Not awaited; overlapping loads may finish in any order and the last chosen day wins.
                AddWeeksAsync(value.Date, false).DiscardTask();
            }
        }

        private SupportedCalendarMode _calendarMode;

        public SupportedCalendarMode CalendarMode
        {
            get => _calendarMode;
            set => SetProperty(ref _calendarMode, value);
        }

        /// <summary>
        /// Latest successful load for the chosen day, unfiltered. It is null before the first
        /// success, and PerformFilter turns that into null bound lists.
        /// </summary>
        private IList<InventoryItemViewModel> _allInventoryItems;

        private IList<InventoryItemViewModel> _inventoryItems;

        public IList<InventoryItemViewModel> InventoryItems
        {
            get => _inventoryItems;
            set => SetProperty(ref _inventoryItems, value);
        }

        public IList<InventoryItemViewModel> _textFilterItems;

        public IList<InventoryItemViewModel> TextFilterItems
        {
            get => _textFilterItems;
            set => SetProperty(ref _textFilterItems, value);
        }

        private string _filterText;

        public string FilterText
        {
            get => _filterText;
            set
            {
                // The result of SetProperty is not checked, so the filter below runs on every set,
                // even when the text did not change.
                SetProperty(ref _filterText, value);

                PerformFilter();
            }
        }

        public TimeSpan TimelineInterval { get; }

        public InventoryViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            IInventoryService inventoryService,
            ISettingsAdapter settingsAdapter,
            ILoggerFactory loggerFactory
        ) : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _inventoryService = inventoryService;

            // Writing the field directly skips the setter's load, so PostInitialize makes the
            // first request.
            _calendarDate = this.GetDefaultDate();

            TimelineInterval = settingsAdapter.TimelineInterval;
        }

        public override Task PostInitialize() => AddWeeksAsync(_calendarDate, false);

        private async Task AddWeeksAsync(DateTime date, bool refresh)
        {
            IsBusy = true;

            try
            {
                var response = await _inventoryService.GetAllInventoryDataAsync(date, refresh);
                // A load for a day that is no longer chosen is dropped; the newer load sets the list.
                if (date.Date != CalendarDate.Date) return;

                if (response.IsOk)
                {
                    var newItems = response.Data.ToList();

                    Log.LogDebug("Received {0} new inventory item(s)", newItems.Count);

                    // Kept only on success; on an error the list from the previous load stays, and
                    // ShowError gets the localized message with the service error.
                    _allInventoryItems = newItems;

                    PerformFilter();
                }
                else if (response.HasError)
                {
                    ShowError(string.Format(Resources["InventoryPageErrorGettingList"], response.Error));
                }
            }
            finally
            {
                // Only the load for the day still chosen clears IsBusy, so an older, slower load
                // cannot hide a newer one's busy state.
                if (date.Date == CalendarDate.Date) IsBusy = false;
            }
        }

        private void PerformFilter()
        {
            var allItems = _allInventoryItems;

            // Before any successful load both bound lists are set to null.
            if (allItems == null)
            {
                TextFilterItems = InventoryItems = null;
                return;
            }

            var filter = FilterText;

            // Without a filter, suggestions still collapse to one entry per name, and the full
            // loaded list is bound as it is.
            if (string.IsNullOrEmpty(filter))
            {
                TextFilterItems = allItems
                    .DistinctBy(next => next.Name)
                    .ToList();

                InventoryItems = allItems;
            }
            else
            {
                // Names are deduplicated before Apply is tested, so each suggestion is the item
                // kept for its name. Example: for names X, X, Y with a filter matching X,
                // suggestions hold one X while InventoryItems holds both X items.
                TextFilterItems = allItems
                    .DistinctBy(next => next.Name)
                    .Where(next => next.Apply(filter))
                    .ToList();

                InventoryItems = allItems
                    .Where(next => next.Apply(filter))
                    .ToList();
            }
        }

        private async Task SwitchModeAsync()
        {
            // Waits for the selector page to return its result before updating CalendarMode.
            var mode = await NavigationService.Navigate<CalendarModeSelectorViewModel, ValueWrapper<SupportedCalendarMode>>();

            CalendarMode = (SupportedCalendarMode)mode;
        }

        private async Task OpenInventoryAsync(InventoryItemViewModel item)
        {
            // Raised before navigating, so the CalendarDate setter stays closed for the whole time
            // the details page is open.
            IsDetailsOpened = true;

            await NavigateAsync<InventoryDetailsViewModel, AppointmentModel>(item.Model);

            IsDetailsOpened = false;

            // Makes the view read the stored day again after the details page closes.
            await RaisePropertyChanged(() => CalendarDate);
        }

        /// <summary>
        /// Assigning FilterText runs PerformFilter through the setter, narrowing both lists to
        /// items that match this name.
        /// </summary>
        private void SelectFilter(InventoryItemViewModel item) => FilterText = item.Name;
    }
}
