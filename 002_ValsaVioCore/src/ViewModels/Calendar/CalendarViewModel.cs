/*
 * Shows the appointments the service returns for one chosen day, and lets the user open one or
 * pick a calendar mode. PostInitialize does the first load. Changing CalendarDate to another day
 * starts a load that is not awaited, and the refresh command reloads the current day with refresh
 * requested. Loads can overlap, so each one checks when it completes whether its day is still the
 * chosen one and otherwise discards its result. While an appointment's details are open, date
 * changes are ignored; when details close, the date property is announced again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ValsaVio.Core.Helpers;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using ValsaVio.Core.Models.API;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Services.Appointments;
using ValsaVio.Core.ViewModels.Calendar.Details;
using ValsaVio.Core.ViewModels.Calendar.Items;

namespace ValsaVio.Core.ViewModels.Calendar
{
    [Preserve(AllMembers = true)]
    public class CalendarViewModel : ViewModelBase
    {
        private IList<AppointmentViewModel> _appointments;
        private ICommand _refreshCommand;
        private ICommand _selectAppointmentCommand;
        private ICommand _switchModeCommand;
        private DateTime _calendarDate;
        private SupportedCalendarMode _calendarMode;

        protected IAppointmentsService AppointmentsService { get; }

        public IList<AppointmentViewModel> Appointments
        {
            get => _appointments;
            set => SetProperty(ref _appointments, value);
        }

        public ICommand RefreshCommand => _refreshCommand ??
            (_refreshCommand = new MvxAsyncCommand(() => AddWeeksAsync(CalendarDate, true)));

        public ICommand SelectAppointmentCommand => _selectAppointmentCommand ??
            (_selectAppointmentCommand = new ExtendedMvxAsyncCommand<AppointmentViewModel>(OpenAppointmentAsync));

        public ICommand SwitchModeCommand => _switchModeCommand
            ?? (_switchModeCommand = new MvxAsyncCommand(SwitchModeAsync));

        /// <summary>
        /// Stays set for the whole time a details page is open, and blocks both further opens and
        /// date changes.
        /// </summary>
        private bool IsDetailsOpened { get; set; }

        public virtual DateTime CalendarDate
        {
            get => _calendarDate;
            set
            {
                if (IsDetailsOpened)
                {
                    return;
                }

                // Only a change to a different day triggers a load, and that load is not awaited.
                if (SetCalendarDateProperty(value))
                {
                    AddWeeksAsync(_calendarDate, false).DiscardTask();
                }
            }
        }

        protected bool SetCalendarDateProperty(DateTime value)
        {
            // Times are ignored: 9:00 and 17:30 on the same day count as equal, return false and
            // cause no reload; a new day is stored at midnight.
            if (_calendarDate.Date == value.Date)
            {
                return false;
            }

            return SetProperty(ref _calendarDate, value.Date);
        }

        public SupportedCalendarMode CalendarMode
        {
            get => _calendarMode;
            set => SetProperty(ref _calendarMode, value);
        }

        public TimeSpan TimelineInterval { get; }

        public virtual string Title => Resources["CalendarPageTitle"];

        public CalendarViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            IAppointmentsService appointmentsService,
            ISettingsAdapter settingsAdapter,
            ILoggerFactory loggerFactory)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            AppointmentsService = appointmentsService;

            // Assigned to the field directly so the constructor starts no load; PostInitialize
            // does the first one.
            _calendarDate = this.GetDefaultDate();

            TimelineInterval = settingsAdapter.TimelineInterval;
        }

        public override Task PostInitialize()
        {
            return AddWeeksAsync(CalendarDate, false);
        }

        protected virtual async Task AddWeeksAsync(DateTime date, bool refresh)
        {
            IsBusy = true;

            try
            {
                var response = await AppointmentsService.GetAllMyAppointments(date, refresh);
                // A load for a day that is no longer chosen is dropped; the newer load sets the list.
                if (date.Date != CalendarDate.Date) return;
                // A response that is neither OK nor an error changes nothing and shows nothing.
                if (response.IsOk)
                {
                    Log.LogDebug("Received {0} new appointment(s)", response.Data.Count());

                    Appointments = response.Data.ToList();
                }
                else if (response.HasError)
                {
                    ShowError(string.Format(Resources["CalendarPageErrorGettingList"], response.Error));
                }
            }
            finally
            {
                // Busy is cleared only by the load for the current day. If the user moves from
                // Monday to Tuesday mid-load, Monday's finish leaves busy on until Tuesday's load
                // ends.
                if (date.Date == CalendarDate.Date) IsBusy = false;
            }
        }

        private async Task SwitchModeAsync()
        {
            var calendarMode = await NavigationService.Navigate<CalendarModeSelectorViewModel, Models.Base.ValueWrapper<SupportedCalendarMode>>();

            // The wrapper returned by the selector is turned into the mode by an explicit cast.
            CalendarMode = (SupportedCalendarMode)calendarMode;
        }

        private async Task OpenAppointmentAsync(AppointmentViewModel item)
        {
            if (IsDetailsOpened)
            {
                return;
            }

            IsDetailsOpened = true;

            await NavigateAsync<AppointmentDetailsViewModel, AppointmentsResponseModel.AppointmentModel>(item.Model);

            IsDetailsOpened = false;

            // Date changes the view made while details were open were dropped, so raising the
            // change makes bindings read the stored date again.
            await RaisePropertyChanged(nameof(CalendarDate));
        }
    }
}
