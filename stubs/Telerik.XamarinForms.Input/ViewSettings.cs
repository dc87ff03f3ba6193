// Stands in for Telerik's day and multi-day view settings (Telerik UI for Xamarin,
// Telerik.XamarinForms.Input): the shown hours, the timeline step and the appointment template.
using System;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class DayViewSettings : BindableObject
    {
        public static readonly BindableProperty DayStartTimeProperty =
            BindableProperty.Create(nameof(DayStartTime), typeof(TimeSpan), typeof(DayViewSettings), TimeSpan.Zero);

        public static readonly BindableProperty DayEndTimeProperty =
            BindableProperty.Create(nameof(DayEndTime), typeof(TimeSpan), typeof(DayViewSettings), TimeSpan.FromDays(1));

        public static readonly BindableProperty TimelineIntervalProperty =
            BindableProperty.Create(nameof(TimelineInterval), typeof(TimeSpan), typeof(DayViewSettings), TimeSpan.FromHours(1));

        public static readonly BindableProperty AppointmentContentTemplateProperty =
            BindableProperty.Create(nameof(AppointmentContentTemplate), typeof(DataTemplate), typeof(DayViewSettings));

        public TimeSpan DayStartTime
        {
            get => (TimeSpan)GetValue(DayStartTimeProperty);
            set => SetValue(DayStartTimeProperty, value);
        }

        public TimeSpan DayEndTime
        {
            get => (TimeSpan)GetValue(DayEndTimeProperty);
            set => SetValue(DayEndTimeProperty, value);
        }

        public TimeSpan TimelineInterval
        {
            get => (TimeSpan)GetValue(TimelineIntervalProperty);
            set => SetValue(TimelineIntervalProperty, value);
        }

        public DataTemplate AppointmentContentTemplate
        {
            get => (DataTemplate)GetValue(AppointmentContentTemplateProperty);
            set => SetValue(AppointmentContentTemplateProperty, value);
        }
    }

    /// <summary>The same settings for the multi-day view.</summary>
    public class MultiDayViewSettings : DayViewSettings
    {
    }
}
