using System;
using System.Globalization;
using MvvmCross;
using Xamarin.Forms;

namespace ValsaVio.UI.ValueConverters
{
    /// <summary>
    /// <see cref="IValueConverter" /> to convert a <see cref="string" /> value to a <typeparamref name="T"/> object.
    /// <see cref="EmptyString"/> will be returned if the string value is null or empty, otherwise
    /// <see cref="NotEmptyString"/> will be returned.
    /// </summary>
    /// <typeparam name="T">Type of the target object.</typeparam>
    [Preserve(AllMembers = true)]
    public class StringTemplatedConverter<T> : IValueConverter
    {
        /// <summary>
        /// Gets or sets the object that is returned if the <see cref="string"/> is empty.
        /// </summary>
        public T EmptyString { get; set; }

        /// <summary>
        /// Gets or sets the object that is returned if the <see cref="string"/> is not empty.
        /// </summary>
        public T NotEmptyString { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Whitespace-only text counts as not empty. Null and values that are not strings,
            // numbers included, give EmptyString.
            var s = value as string;
            return s != null && !string.IsNullOrEmpty(s) ? NotEmptyString : EmptyString;
        }

        /// <summary>
        /// Always returns null, so a two-way binding writes null back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
