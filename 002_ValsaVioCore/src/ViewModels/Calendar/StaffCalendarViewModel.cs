/*
 * Shows one employee's calendar on top of the shared calendar view model. It is opened with an
 * appointment whose Bezeichnung is used as the employee and whose date is the start day. Prepare
 * records both, and AddWeeksAsync passes that employee to the appointments service. On iOS, date
 * changes that arrive within one second of Prepare are rejected, and every accepted change raises
 * Title, which shows the day.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;
using static ValsaVio.Core.Models.API.AppointmentsResponseModel;
using ValsaVio.Core.Services.Appointments;

namespace ValsaVio.Core.ViewModels.Calendar
{
    [Preserve(AllMembers = true)]
    public class StaffCalendarViewModel : CalendarViewModel, IMvxViewModel<AppointmentModel>
    {
        private string _employee;

        /// <summary>
        /// Set in Prepare; while it is null, the iOS time check is skipped.
        /// </summary>
        private DateTime? _viewModelCreatedAt;

        public override string Title => $"{_employee} ({CalendarDate:d MMMMM yyyy})";

        public override DateTime CalendarDate
        {
            get => base.CalendarDate;
            set
            {
                // Example: with Prepare at 12:00:00.000, a date pushed at 12:00:00.400 is rejected
                // and the view is told to read the stored day again, while one pushed at
                // 12:00:01.200 is accepted.
                if (DeviceInfoAdapter.OSInfo.Type == Models.Device.OSType.iOS && _viewModelCreatedAt.HasValue)
                {
                    if ((DateTime.Now - _viewModelCreatedAt.Value) < TimeSpan.FromMilliseconds(1000))
                    {
                        RaisePropertyChanged(() => CalendarDate);
                        return;
                    }
                }

                base.CalendarDate = value;

                // Title includes the date, so it is raised again after each accepted change.
                RaisePropertyChanged(() => Title);
            }
        }

        public StaffCalendarViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            IAppointmentsService appointmentsService,
            ISettingsAdapter settingsAdapter,
            ILoggerFactory loggerFactory
        ) : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, appointmentsService, settingsAdapter, loggerFactory)
        {
        }

        public void Prepare(AppointmentModel parameter)
        {
            // Recorded before the date is set, so the one-second iOS window starts here.
            _viewModelCreatedAt = DateTime.Now;
            _employee = parameter.Bezeichnung;
            SetCalendarDateProperty(parameter.Datum.Date);
        }

        protected override async Task AddWeeksAsync(DateTime date, bool refresh)
        {
            IsBusy = true;

            try
            {
                // The employee taken from Prepare is passed with the day, so this view loads that
                // person's appointments rather than the shared calendar's.
                var response = await AppointmentsService.GetAllAppointments(date, _employee, refresh);
                // A load for a day that is no longer chosen is dropped; the newer load sets the list.
                if (date.Date != CalendarDate.Date) return;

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
                if (date.Date == CalendarDate.Date) IsBusy = false;
            }
        }
    }
}
