/*
 * Loads the absence entries for one chosen calendar day from the absences service and exposes them
 * as a list of child view models. A new day in CalendarDate, PostInitialize and RefreshCommand all
 * go through AddWeeksAsync, and only the refresh command passes true for its refresh flag. A load
 * that finishes after the chosen day has moved on is dropped, so overlapping loads cannot
 * overwrite newer results. Each DetailsItemViewModel child receives this view model's note and
 * status commands, so taps on a child navigate from here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Helpers;
using ValsaVio.Core.Models.API;
using ValsaVio.Core.Services.Appointments;
using ValsaVio.Core.ViewModels.Calendar.Items;
using System.Windows.Input;
using Microsoft.Extensions.Logging;

namespace ValsaVio.Core.ViewModels.Calendar
{
    [Preserve(AllMembers = true)]
    public class AbsencesViewModel : ViewModelBase
    {
        private readonly IAbsencesService _absencesService;

        private IList<IMvxViewModel> _absences;

        public IList<IMvxViewModel> Absences
        {
            get => _absences;
            set => SetProperty(ref _absences, value);
        }

        /// <summary>
        /// Created on first access and cached in _refreshCommand; it reloads the current day with
        /// refresh set to true.
        /// </summary>
        public ICommand RefreshCommand => _refreshCommand ??
                                          (_refreshCommand = new ExtendedMvxAsyncCommand(() => AddWeeksAsync(CalendarDate.Date, true)));

        private ICommand _refreshCommand;

        /// <summary>
        /// Navigates to the note page with the tapped appointment as its parameter;
        /// SetChildrenCommands hands this same instance to every details child.
        /// </summary>
        public ICommand ShowNoteCommand => _showNoteCommand ??
                                           (_showNoteCommand = new ExtendedMvxAsyncCommand<AppointmentsResponseModel.AppointmentModel>(
                                           async arg => await NavigateAsync<NoteViewModel, AppointmentsResponseModel.AppointmentModel>(arg)));

        private ICommand _showNoteCommand;

        public ICommand ShowStatusCommand => _showStatusCommand ??
                                             (_showStatusCommand = new ExtendedMvxAsyncCommand<AppointmentsResponseModel.AppointmentModel>(
                                             async arg => await NavigateAsync<StatusViewModel, AppointmentsResponseModel.AppointmentModel>(arg)));

        private ICommand _showStatusCommand;

        private DateTime _calendarDate;

        public DateTime CalendarDate
        {
            get => _calendarDate;
            set
            {
                // discard the same dates
                if (_calendarDate.Date != value.Date)
                {
                    SetProperty(ref _calendarDate, value);
                    // The load is started without being awaited, so the setter returns before data
                    // arrives; the date check in AddWeeksAsync handles loads that complete out of
                    // order.
                    AddWeeksAsync(value.Date, false).DiscardTask();
                }
            }
        }

        private SupportedCalendarMode _calendarMode;

        public SupportedCalendarMode CalendarMode
        {
            get => _calendarMode;
            set => SetProperty(ref _calendarMode, value);
        }

        public AbsencesViewModel(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs, IMvxNavigationService navigationService,
            IAbsencesService absencesService, ILoggerFactory loggerFactory)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {

            _absencesService = absencesService;
            // Set on the field rather than the property, so construction starts no load;
            // PostInitialize performs the first one.
            _calendarDate = this.GetDefaultDate();
        }

        public override Task PostInitialize()
        {
            return AddWeeksAsync(_calendarDate, false);
        }

        /// <summary>
        /// Example: the user picks Monday, then Tuesday; if Monday's result arrives last it returns
        /// early and leaves IsBusy alone, while Tuesday's load sets Absences and clears IsBusy.
        /// </summary>
        private async Task AddWeeksAsync(DateTime date, bool refresh)
        {
            IsBusy = true;

            try
            {
                var result = await _absencesService.GetAbsenceCacheAsync(date, refresh);
                // A load for a day that is no longer chosen is dropped; the newer load sets the list.
                if (date.Date != CalendarDate.Date) return;
                // A result that is neither ok nor an error leaves the current list unchanged and
                // shows nothing.
                if (result.IsOk)
                {
                    var viewModels = result.Data.ToList();
                    Log.LogDebug("Received {0} new appointment(s)", viewModels.Count);

                    // Only details items get commands; children of other types in the list are
                    // passed through untouched.
                    SetChildrenCommands(viewModels.OfType<DetailsItemViewModel>());

                    Absences = viewModels;
                }
                else if (result.HasError)
                {
                    ShowError(string.Format(Resources["CalendarPageErrorGettingList"], result.Error));
                }
            }
            finally
            {
                // Only the load for the currently chosen day clears the busy flag, so a stale load
                // cannot hide the indicator of a newer one; this also runs when the service call
                // throws.
                if (date.Date == CalendarDate.Date) IsBusy = false;
            }
        }

        private void SetChildrenCommands(IEnumerable<DetailsItemViewModel> viewModels)
        {
            if (viewModels == null) return;

            foreach (var next in viewModels)
            {
                next.ShowNoteCommand = ShowNoteCommand;
                next.ShowStatusCommand = ShowStatusCommand;
            }
        }
    }
}
