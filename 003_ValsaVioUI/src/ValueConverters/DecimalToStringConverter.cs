/*
 * Formats bound decimal values for display through the ToHumanizedString helper, and shows an
 * empty string for anything else, including null.
 */
using System;
using System.Globalization;
using MvvmCross;
using ValsaVio.Core.Helpers;
using Xamarin.Forms;

namespace ValsaVio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public class DecimalToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is decimal d ? d.ToHumanizedString() : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back ignores the entered text and always returns decimal zero.
            return decimal.Zero;
        }
    }
}
