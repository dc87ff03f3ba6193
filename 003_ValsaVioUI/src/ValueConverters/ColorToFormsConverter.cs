/*
 * Maps a System.Drawing.Color to the Xamarin.Forms Color used by views, keeping its red, green,
 * blue and alpha channels. Any value that is not such a color gets the Forms default color, and
 * converting back yields null.
 */
using System;
using System.Globalization;
using MvvmCross;
using Xamarin.Forms;

namespace ValsaVio.UI.ValueConverters
{
    /// <summary>
    /// <see cref="IValueConverter"/> to convert from <see cref="System.Drawing.Color"/> to <see cref="Xamarin.Forms.Color"/>
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ColorToFormsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // System.Drawing.Color is a struct, so null and every other type fail this pattern and
            // take the default branch.
            if (!(value is System.Drawing.Color color))
            {
                return Xamarin.Forms.Color.Default;
            }
            // The byte channels bind to the integer overload, which takes values from 0 to 255 and
            // scales them to 0 to 1, so R=255 becomes 1.0.
            return Xamarin.Forms.Color.FromRgba(
                r: color.R,
                g: color.G,
                b: color.B,
                a: color.A);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
