// Stands in for Telerik's RadCalendar (Telerik UI for Xamarin, Telerik.XamarinForms.Input): a view
// holding what the pages set or bind (mode, shown date, appointments, settings, styles). It draws
// nothing; the device's tap on an appointment arrives through OnAppointmentTapped.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class RadCalendar : View
    {
        /// <summary>
        /// Defaults to Day in this stub; Telerik's RadCalendar starts in its month view.
        /// </summary>
        public static readonly BindableProperty ViewModeProperty =
            BindableProperty.Create(nameof(ViewMode), typeof(CalendarViewMode), typeof(RadCalendar), CalendarViewMode.Day);

        public static readonly BindableProperty AppointmentsSourceProperty =
            BindableProperty.Create(nameof(AppointmentsSource), typeof(IEnumerable<Appointment>), typeof(RadCalendar));

        public static readonly BindableProperty SchedulingUiEnabledProperty =
            BindableProperty.Create(nameof(SchedulingUiEnabled), typeof(bool), typeof(RadCalendar), true);

        public static readonly BindableProperty DisplayDateProperty =
            BindableProperty.Create(nameof(DisplayDate), typeof(DateTime), typeof(RadCalendar), defaultValueCreator: _ => DateTime.Today);

        public static readonly BindableProperty TitleCellStyleProperty =
            BindableProperty.Create(nameof(TitleCellStyle), typeof(CalendarCellStyle), typeof(RadCalendar));

        public static readonly BindableProperty DayViewSettingsProperty =
            BindableProperty.Create(nameof(DayViewSettings), typeof(DayViewSettings), typeof(RadCalendar), defaultValueCreator: _ => new DayViewSettings());

        public static readonly BindableProperty MultiDayViewSettingsProperty =
            BindableProperty.Create(nameof(MultiDayViewSettings), typeof(MultiDayViewSettings), typeof(RadCalendar), defaultValueCreator: _ => new MultiDayViewSettings());

        public static readonly BindableProperty DayViewStyleProperty =
            BindableProperty.Create(nameof(DayViewStyle), typeof(DayViewStyle), typeof(RadCalendar));

        public static readonly BindableProperty MultiDayViewStyleProperty =
            BindableProperty.Create(nameof(MultiDayViewStyle), typeof(MultiDayViewStyle), typeof(RadCalendar));

        public static readonly BindableProperty AppointmentsStyleProperty =
            BindableProperty.Create(nameof(AppointmentsStyle), typeof(CalendarAppointmentsStyle), typeof(RadCalendar));

        public CalendarViewMode ViewMode
        {
            get => (CalendarViewMode)GetValue(ViewModeProperty);
            set => SetValue(ViewModeProperty, value);
        }

        public IEnumerable<Appointment> AppointmentsSource
        {
            get => (IEnumerable<Appointment>)GetValue(AppointmentsSourceProperty);
            set => SetValue(AppointmentsSourceProperty, value);
        }

        public bool SchedulingUiEnabled
        {
            get => (bool)GetValue(SchedulingUiEnabledProperty);
            set => SetValue(SchedulingUiEnabledProperty, value);
        }

        public DateTime DisplayDate
        {
            get => (DateTime)GetValue(DisplayDateProperty);
            set => SetValue(DisplayDateProperty, value);
        }

        public CalendarCellStyle TitleCellStyle
        {
            get => (CalendarCellStyle)GetValue(TitleCellStyleProperty);
            set => SetValue(TitleCellStyleProperty, value);
        }

        public DayViewSettings DayViewSettings
        {
            get => (DayViewSettings)GetValue(DayViewSettingsProperty);
            set => SetValue(DayViewSettingsProperty, value);
        }

        public MultiDayViewSettings MultiDayViewSettings
        {
            get => (MultiDayViewSettings)GetValue(MultiDayViewSettingsProperty);
            set => SetValue(MultiDayViewSettingsProperty, value);
        }

        public DayViewStyle DayViewStyle
        {
            get => (DayViewStyle)GetValue(DayViewStyleProperty);
            set => SetValue(DayViewStyleProperty, value);
        }

        public MultiDayViewStyle MultiDayViewStyle
        {
            get => (MultiDayViewStyle)GetValue(MultiDayViewStyleProperty);
            set => SetValue(MultiDayViewStyleProperty, value);
        }

        public CalendarAppointmentsStyle AppointmentsStyle
        {
            get => (CalendarAppointmentsStyle)GetValue(AppointmentsStyleProperty);
            set => SetValue(AppointmentsStyleProperty, value);
        }

        public event EventHandler<AppointmentTappedEventArgs> AppointmentTapped;

        /// <summary>The device tapped this appointment: raises AppointmentTapped.</summary>
        public void OnAppointmentTapped(Appointment appointment)
        {
            AppointmentTapped?.Invoke(this, new AppointmentTappedEventArgs(appointment));
        }
    }

    public class AppointmentTappedEventArgs : EventArgs
    {
        public AppointmentTappedEventArgs(Appointment appointment)
        {
            Appointment = appointment;
        }

        public Appointment Appointment { get; }
    }

    /// <summary>
    /// Only two modes exist in this stub; Telerik's CalendarViewMode also has Month, Week and Year.
    /// </summary>
    public enum CalendarViewMode
    {
        Day,
        MultiDay
    }
}
