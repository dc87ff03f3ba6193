using System;
using System.Globalization;
using MvvmCross;
using ValsaVio.Core.ViewModels.Calendar;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace ValsaVio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class TelerikModeConverter : IValueConverter
    {
        public TelerikModeConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                // MultiDay and Day are the only supported modes; any other enum value throws, so a
                // new SupportedCalendarMode needs a case here.
                case SupportedCalendarMode mode:
                    switch (mode)
                    {
                        case SupportedCalendarMode.MultiDay:
                            return CalendarViewMode.MultiDay;
                        case SupportedCalendarMode.Day:
                            return CalendarViewMode.Day;
                        default:
                            throw new InvalidOperationException($"{mode} mode is not supported");
                    }
                // A null value gives the same view as MultiDay, so an unset mode still renders the
                // calendar.
                case null:
                    return CalendarViewMode.MultiDay;
                default:
                    throw new InvalidOperationException($"{value.GetType()} type is not supported");
            }
        }

        /// <summary>
        /// Bindings using this converter must be one-way, because converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
