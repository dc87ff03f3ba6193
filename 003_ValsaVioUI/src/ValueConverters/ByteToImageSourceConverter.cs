/*
 * Turns a bound byte array into a Xamarin.Forms image source that reads the bytes from memory. Any
 * other value, including null, yields null, and converting back always yields null.
 */
using System;
using System.Globalization;
using System.IO;
using MvvmCross;
using Xamarin.Forms;

namespace ValsaVio.UI.ValueConverters
{
    /// <summary>
    /// <see cref="IValueConverter"/> to convert array of bytes to <see cref="ImageSource"/>
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ByteToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Each call of the factory builds a new MemoryStream over the same array, so no stream
            // is shared between loads.
            return value is byte[] bytes ? ImageSource.FromStream(() => new MemoryStream(bytes)) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
