/*
 * Shows the group items for one chosen calendar day, with a text filter and a list of filter
 * suggestions. The first PostInitialize call, every day change and the refresh command load items
 * through the groups service. AddWeeksAsync keeps the result in _allGroupItems, and PerformFilter
 * derives both bound lists from it and FilterText. Loads can overlap, so each one checks the
 * chosen day again after its await. Opening an item's details sets IsDetailsOpened, and the
 * CalendarDate setter ignores every change until that navigation returns.
 */
using System;
using System.Collections.Generic;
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
    public class GroupsViewModel : ViewModelBase
    {
        private readonly IGroupsService _groupsService;

        private ICommand _refreshCommand;

        /// <summary>
        /// Refresh reloads the current day with refresh set to true, while day changes and the
        /// first load pass false.
        /// </summary>
        public ICommand RefreshCommand => _refreshCommand ??= new ExtendedMvxAsyncCommand(() => AddWeeksAsync(CalendarDate, true));

        private ICommand _selectGroupItemCommand;

        public ICommand SelectGroupItemCommand => _selectGroupItemCommand ?? (_selectGroupItemCommand = new ExtendedMvxAsyncCommand<AppointmentViewModel>(OpenGroupItemAsync));

        private IMvxCommand _selectFilterItemCommand;

        public IMvxCommand SelectFilterItemCommand => _selectFilterItemCommand ??
                                                      (_selectFilterItemCommand = new ExtendedMvxCommand<AppointmentViewModel>(SelectFilter));

        private IMvxCommand _performGroupsFilterCommand;

        public IMvxCommand PerformGroupsFilterCommand => _performGroupsFilterCommand ??
                                                         (_performGroupsFilterCommand = new ExtendedMvxCommand(PerformFilter));

        private IMvxCommand _switchModeCommand;

        public IMvxCommand SwitchModeCommand => _switchModeCommand ??
                                                (_switchModeCommand = new ExtendedMvxAsyncCommand(SwitchModeAsync));

        /// <summary>
        /// True only while a details page opened by OpenGroupItemAsync is shown.
        /// </summary>
        private bool IsDetailsOpened { get; set; }

        private DateTime _calendarDate;

        public DateTime CalendarDate
        {
            get => _calendarDate;
            set
            {
                // Dates the view pushes while details are open are dropped here, and
                // OpenGroupItemAsync re-raises the property afterwards so the view shows the
                // stored day again.
                if (IsDetailsOpened) return;
                // Only the day counts: 10:00 and 15:30 on the same date are treated as no change
                // and start no load.
                if (_calendarDate.Date == value.Date) return;

                SetProperty(ref _calendarDate, value.Date);

                // Fire-and-forget load; two quick date changes can run overlapping loads, and
                // only the one for the last chosen day sets the items.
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
        /// Unfiltered result of the latest successful load for the chosen day. It is null until a
        /// load succeeds, and PerformFilter reads it as the single source for both bound lists.
        /// </summary>
        private IList<AppointmentViewModel> _allGroupItems;

        public IList<AppointmentViewModel> _displayedAppointments;

        public IList<AppointmentViewModel> DisplayedAppointments
        {
            get => _displayedAppointments;
            set => SetProperty(ref _displayedAppointments, value);
        }

        public IList<AppointmentViewModel> _textFilterItems;

        public IList<AppointmentViewModel> TextFilterItems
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
                // SetProperty returns false when the text is unchanged, so filtering runs only on
                // a real change.
                if (SetProperty(ref _filterText, value)) PerformGroupsFilterCommand.Execute();
            }
        }

        public TimeSpan TimelineInterval { get; }

        public GroupsViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            IGroupsService groupsService,
            ISettingsAdapter settingsAdapter,
            ILoggerFactory loggerFactory
        ) : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _groupsService = groupsService;

            // Assigned to the field, not the property, so construction starts no load;
            // PostInitialize does the first one.
            _calendarDate = this.GetDefaultDate();

            TimelineInterval = settingsAdapter.TimelineInterval;
        }

        public override Task PostInitialize() => AddWeeksAsync(_calendarDate, false);

        private async Task AddWeeksAsync(DateTime date, bool refresh)
        {
            IsBusy = true;

            try
            {
                var response = await _groupsService.GetAllGroupItemsAsync(date, refresh);
                // A load for a day that is no longer chosen is dropped; the newer load sets the list.
                if (date.Date != CalendarDate.Date) return;

                if (response.IsOk)
                {
                    var newGroups = response.Data.ToList();

                    Log.LogDebug("Received {0} new group item(s)", newGroups.Count);

                    // Replaced only on success. An error, or a response that is neither ok nor in
                    // error, leaves the previous items in place.
                    _allGroupItems = newGroups;

                    PerformGroupsFilterCommand.Execute();
                }
                else if (response.HasError)
                {
                    ShowError(string.Format(Resources["GroupsPageErrorGettingList"], response.Error));
                }
            }
            finally
            {
                // A stale load leaves IsBusy alone, so it cannot clear the busy state that a newer
                // load for the chosen day has set.
                if (date.Date == CalendarDate.Date) IsBusy = false;
            }
        }

        private void PerformFilter()
        {
            var allItems = _allGroupItems;

            // With no loaded items both lists become null, so the view shows no leftover filter
            // result.
            if (allItems == null)
            {
                DisplayedAppointments = TextFilterItems = null;
                return;
            }

            var filter = FilterText;

            // Titles are deduplicated first, and then the kept item for each title is tested, so
            // suggestions hold one entry per title while the displayed list keeps every match.
            // Example: for titles A, A, B where only A matches, suggestions get one A and the list
            // gets both.
            if (!string.IsNullOrEmpty(filter))
            {
                TextFilterItems = allItems
                    .DistinctBy(next => next.Title)
                    .Where(next => next.Apply(filter))
                    .ToList();

                DisplayedAppointments = allItems
                    .Where(next => next.Apply(filter))
                    .ToList();
            }
            else
            {
                TextFilterItems = allItems
                    .DistinctBy(next => next.Title)
                    .ToList();

                // Without a filter the loaded list itself is bound, not a filtered copy.
                DisplayedAppointments = allItems;
            }
        }

        private async Task SwitchModeAsync()
        {
            // Waits for the selector page to close and return its result before the mode changes.
            var mode = await NavigationService.Navigate<CalendarModeSelectorViewModel, ValueWrapper<SupportedCalendarMode>>();

            CalendarMode = (SupportedCalendarMode)mode;
        }

        private async Task OpenGroupItemAsync(AppointmentViewModel item)
        {
            // Set before navigating so that dates the view pushes while the details page covers it
            // are ignored.
            IsDetailsOpened = true;

            await NavigateAsync<GroupDetailsViewModel, AppointmentModel>(item.Model);

            IsDetailsOpened = false;

            // Tells the view to read CalendarDate again, so it goes back to the stored day if its
            // own date moved while details were open.
            await RaisePropertyChanged(() => CalendarDate);
        }

        /// <summary>
        /// Setting FilterText runs the filter through its setter, so picking a suggestion narrows
        /// the list to matches for that title.
        /// </summary>
        private void SelectFilter(AppointmentViewModel item) => FilterText = item.Title;
    }
}
