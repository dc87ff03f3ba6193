/*
 * Loads the staff appointments for the chosen calendar date through the staff service, keeps the
 * full list and publishes a filtered view of it in StaffData. Loading starts after initialization,
 * on a change of day and on refresh. Each load wires the note and status commands into the detail
 * items, stores the list and reapplies the filter. Filtering walks the flat list of group headers
 * and their following items, keeping each group that has at least one matching item. The commands
 * are created lazily and navigate to the note, status or staff calendar pages with the selected
 * model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Helpers;
using ValsaVio.Core.Models.API;
using ValsaVio.Core.Services.Appointments;
using ValsaVio.Core.ViewModels.Calendar.Items;

namespace ValsaVio.Core.ViewModels.Calendar
{
    /// <summary>
    /// ViewModel which is handling data for the staff.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class StaffViewModel : ViewModelBase
    {
        // Private read-only bindable services
        private readonly IStaffService _staffService;

        // Local variables
        private IList<IMvxViewModel> _allStaffData;

        // backing fields for properties
        private IList<IMvxViewModel> _staffData;
        private ICommand _refreshCommand;

        #region Commands
        private ICommand _showNoteCommand;
        private ICommand _showStatusCommand;
        private ICommand _openEmployeeCommand;
        #endregion

        // Bindable public properties
        public IList<IMvxViewModel> StaffData
        {
            get => _staffData;
            set => SetProperty(ref _staffData, value);
        }

        /// <summary>
        /// Refresh reloads the current day with the refresh flag passed to the service, and the
        /// selected date stays the same.
        /// </summary>
        public ICommand RefreshCommand =>
            _refreshCommand ??= new ExtendedMvxAsyncCommand(() => AddWeeksAsync(_calendarDate.Date, refresh: true));

        public ICommand ShowNoteCommand =>
            _showNoteCommand ??= new ExtendedMvxAsyncCommand<AppointmentsResponseModel.AppointmentModel>(model => NavigateAsync<NoteViewModel, AppointmentsResponseModel.AppointmentModel>(model));

        public ICommand ShowStatusCommand =>
            _showStatusCommand ??= new ExtendedMvxAsyncCommand<AppointmentsResponseModel.AppointmentModel>(model => NavigateAsync<StatusViewModel, AppointmentsResponseModel.AppointmentModel>(model));

        public ICommand OpenEmployeeCommand =>
            _openEmployeeCommand ??= new ExtendedMvxAsyncCommand<StaffItemViewModel>(item => NavigateAsync<StaffCalendarViewModel, AppointmentsResponseModel.AppointmentModel>(item.Model));

        private DateTime _calendarDate;
        public DateTime CalendarDate
        {
            get => _calendarDate;
            set
            {
                // Only a change of day starts a load, so setting another time on the same day does
                // not fetch again.
                if (_calendarDate.Date == value.Date) return;
                SetProperty(ref _calendarDate, value);
                // The load is not awaited. AddWeeksAsync drops its own result if the day changes
                // again before the result arrives.
                AddWeeksAsync(value.Date, refresh: false).DiscardTask();
            }
        }

        private string _filterText;
        public string FilterText
        {
            get => _filterText;
            set
            {
                // Each change re-filters the cached list at once, without a new load.
                SetProperty(ref _filterText, value);
                PerformFilter();
            }
        }

        private SupportedCalendarMode _calendarMode;
        public SupportedCalendarMode CalendarMode
        {
            get => _calendarMode;
            set => SetProperty(ref _calendarMode, value);
        }

        private IMvxCommand _performStaffFilterCommand;
        public IMvxCommand PerformStaffFilterCommand =>
            _performStaffFilterCommand ??= new ExtendedMvxCommand(PerformFilter);

        public StaffViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter, IExtendedUserDialogs dialogs, IMvxNavigationService navigationService, IStaffService staffService, ILoggerFactory loggerFactory)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _staffService = staffService;

            // The backing field is set directly so the setter does not start a load here; the
            // first load runs in PostInitialize.
            _calendarDate = this.GetDefaultDate();
        }

        public override Task PostInitialize()
        {
            // The first load asks the service without the refresh flag.
            return AddWeeksAsync(_calendarDate, refresh: false);
        }

        private async Task AddWeeksAsync(DateTime date, bool refresh)
        {
            IsBusy = true;

            try
            {
                var serviceResult = await _staffService.GetStaffCacheAsync(date, refresh);
                // A load for a day that is no longer chosen is dropped; the newer load sets the list.
                if (date.Date != CalendarDate.Date) return;
                // A result that is neither ok nor an error changes nothing, so the previous list
                // stays on screen.
                if (serviceResult.IsOk)
                {
                    // The result is materialized once, so the command wiring and the filter work
                    // on the same item instances.
                    var staffData = serviceResult.Data.ToList();
                    Log.LogDebug("Received {0} new staff appointment(s)", staffData.Count);

                    // Instantiate the option click actions on the ViewModels
                    SetChildrenCommands(staffData.OfType<DetailsItemViewModel>());

                    // Backup all data to use later for filtering
                    _allStaffData = staffData;
                    PerformFilter();
                }
                else if (serviceResult.HasError)
                {
                    // The service's error text is placed into a localized message.
                    ShowError(string.Format(Resources["StaffPageErrorGettingList"], serviceResult.Error));
                }
            }
            finally
            {
                // Only a load for the currently chosen day clears the busy flag. A stale load that
                // ends first therefore leaves the indicator on for the newer one.
                if (date.Date == CalendarDate.Date) IsBusy = false;
            }
        }

        private void PerformFilter()
        {
            // Check if staff data exists
            var staffData = _allStaffData;
            // Until the first successful load, the full list is null and so is StaffData.
            if (staffData == null)
            {
                StaffData = null;
                return;
            }

            // Check if the filter has any content
            var filter = FilterText;
            if (string.IsNullOrEmpty(filter))
            {
                // Without a filter, the full cached list itself is shown.
                StaffData = staffData;
                return;
            }

            // Filter the staff data
            var result = new List<IMvxViewModel>();
            // The index moves inside the loop body: either one step past an entry that is not a
            // group, or past a group's items by way of the inner loop.
            for (var i = 0; i < staffData.Count;)
            {
                // Take only groups
                if (!(staffData[i] is StaffGroupViewModel group))
                {
                    // Entries not preceded by a matching group header, such as items before the
                    // first header, are never shown while a filter is active.
                    i++;
                    continue;
                }
                var groupingAnchor = group.GroupingAnchor;

                // Gather the content in the group
                var content = new List<StaffItemViewModel>();
                // A group's items are the consecutive staff items after it whose anchor equals the
                // group's anchor. The loop stops at the next header, another item type or a
                // changed anchor, and the outer loop resumes there. For example, [G1, a, b, G2, c]
                // with only b matching gives [G1, b].
                for (i++; i < staffData.Count && staffData[i] is StaffItemViewModel staffItem && staffItem.Model.GetGroupingAnchor() == groupingAnchor; i++)
                {
                    if (staffItem.Apply(filter)) content.Add(staffItem);
                }

                // Check for results and append them
                if (!content.Any()) continue;
                // A group is added only when it has matches, so empty headers are never shown.
                result.Add(group);
                result.AddRange(content);
            }

            // A new list is assigned on every filtered pass, which raises the change notification
            // for bound views.
            StaffData = result;
        }

        /// <summary>
        /// Sets the commands for the detail items in the details list.
        /// </summary>
        /// <param name="viewModels">Child viewmodels.</param>
        private void SetChildrenCommands(IEnumerable<DetailsItemViewModel> viewModels)
        {
            // Headers never reach this method, because the caller passes only detail items through
            // OfType.
            if (viewModels == null) return;
            foreach (var viewModel in viewModels)
            {
                // Every item shares the same lazily created command instances.
                viewModel.ShowNoteCommand = ShowNoteCommand;
                viewModel.ShowStatusCommand = ShowStatusCommand;
            }
        }
    }
}
