using MvvmCross;
using Xamarin.Forms;

namespace ValsaVio.UI.ValueConverters
{
    [Preserve(AllMembers = true)]
    public static class ValueConverterExtensions
    {
        /// <summary>
        /// Avoids providing language and parameter values which are rarely used. 
        /// </summary>
        public static T SimpleConvert<T>(this IValueConverter converter, object value)
        {
            // Target type, parameter and culture are passed as null, so use this only with
            // converters that ignore them.
            return (T) converter.Convert(value, null, null, null);
        }
    }
}
