/*
 * Picks a color by sign. Negative decimal, double or float values get NegativeColor, which is red
 * unless set, and every other value gets DefaultColor. Converting back always returns 0.
 */
using System;
using System.Globalization;
using MvvmCross;
using Xamarin.Forms;

namespace ValsaVio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public partial class NumberToColorConverter : IValueConverter
    {
        public Color NegativeColor { get; set; } = Color.Red;

        public Color DefaultColor { get; set; } = Color.Default;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is decimal v)
            {
                return v < decimal.Zero ? NegativeColor : DefaultColor;
            }

            // A boxed value only matches its exact type, so an int of -5 falls through every check
            // and gets DefaultColor. NaN is not below 0 and also gets DefaultColor.
            if (value is double d)
            {
                return d < 0 ? NegativeColor : DefaultColor;
            }

            if (value is float f)
            {
                return f < 0 ? NegativeColor : DefaultColor;
            }

            return DefaultColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0;
        }
    }
}
