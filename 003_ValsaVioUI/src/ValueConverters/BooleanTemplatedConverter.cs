using System;
using System.Globalization;
using MvvmCross;
using Xamarin.Forms;

namespace ValsaVio.UI.ValueConverters
{
    /// <summary>
    /// <see cref="IValueConverter"/> to convert a <see cref="bool"/> value to a <typeparamref name="T"/> object.
    /// 'True' will be converted to <see cref="True"/> and 'False' to <see cref="False"/>.
    /// </summary>
    /// <typeparam name="T">Type of the target object</typeparam>
    [Preserve(AllMembers = true)]
    public class BooleanTemplatedConverter<T> : IValueConverter
    {
        public T True { get; set; }

        public T False { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true gives True. Null, false and values that are not bool all give
            // False.
            return value is bool b && b ? True : False;
        }

        /// <summary>
        /// Always returns null, so a two-way binding writes null back to the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
