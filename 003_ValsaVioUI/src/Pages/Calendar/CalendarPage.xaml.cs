/*
 * Connects a calendar control to its view model and keeps the day and multi-day views in step.
 * Once the view model is set, the page listens for property changes and copies the timeline
 * interval into both views. When the appointments or the chosen date change, the visible hours
 * widen to fit that day's appointments but always cover at least 6:00 to 23:00. Resuming the app
 * reruns the refresh command, and the Today button moves the display to today. Tapping an
 * appointment passes its wrapped view model to the select command.
 */
using System;
using System.ComponentModel;
using System.Linq;
using MvvmCross;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using ValsaVio.Core.ViewModels.Calendar;
using ValsaVio.Core.ViewModels.Calendar.Items;
using ValsaVio.UI.Views;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ValsaVio.UI.Pages.Calendar
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [PreventMasterDetailPageGesture(true)]
    [Preserve(AllMembers = true)]
    public partial class CalendarPage : MvxContentPage<CalendarViewModel>, IAppLifecycleObserver
    {
        public CalendarPage()
        {
            InitializeComponent();
        }


        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // The subscription is made here because the view model is available at this point.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            calendar.DayViewSettings.TimelineInterval = calendar.MultiDayViewSettings.TimelineInterval = ViewModel.TimelineInterval;
        }

        public void OnStart()
        {
        }

        public void OnResume()
        {
            // Reloads the view model's data whenever the app comes back to the foreground.
            ViewModel.RefreshCommand.Execute(null);
        }

        public void OnSleep()
        {
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(CalendarViewModel.Appointments):
                    UpdateStartEndTime();
                    break;
                case nameof(CalendarViewModel.CalendarDate):
                    UpdateStartEndTime();
                    break;
            }
        }

        private void UpdateStartEndTime()
        {
            // These are the default hours. For example, appointments from 5:30 to 10:00 give a
            // start of 5:30 and an end of 23:00.
            var minTime = new TimeSpan(6, 0, 0);
            var maxTime = new TimeSpan(23, 0, 0);
            if (ViewModel.Appointments != null)
            {
                // The match uses exact DateTime equality, so the time parts of both values must
                // also agree.
                var appointments = ViewModel.Appointments.Where(next => next.Date == ViewModel.CalendarDate);

                if (appointments.Any())
                {
                    var dayStart = appointments.Min(next => next.StartDate.TimeOfDay);
                    var dayEnd = appointments.Max(next => next.EndDate.TimeOfDay);

                    calendar.DayViewSettings.DayStartTime = calendar.MultiDayViewSettings.DayStartTime 
                        = dayStart > minTime ? minTime : dayStart;
                    calendar.DayViewSettings.DayEndTime = calendar.MultiDayViewSettings.DayEndTime 
                        = dayEnd > maxTime ? dayEnd : maxTime;
                    return;
                }
            }
            // This branch is reached when Appointments is null or no appointment falls on the
            // chosen date.
            calendar.DayViewSettings.DayStartTime = calendar.MultiDayViewSettings.DayStartTime = minTime;
            calendar.DayViewSettings.DayEndTime = calendar.MultiDayViewSettings.DayEndTime = maxTime;
        }

        private void Handle_TodayClicked(object sender, EventArgs e)
        {
            calendar.DisplayDate = DateTime.Today;
        }

        private void Handle_AppointmentTapped(object sender, AppointmentTappedEventArgs e)
        {
            // Appointments that are not ExtendedAppointment wrappers are ignored when tapped.
            if (e.Appointment is ExtendedAppointment<AppointmentViewModel> appointment)
                ViewModel.SelectAppointmentCommand.Execute(appointment.ViewModel);
        }
    }
}
