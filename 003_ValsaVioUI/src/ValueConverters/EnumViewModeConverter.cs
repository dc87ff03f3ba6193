using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ValsaVio.UI.ValueConverters
{
	/// <summary>
	/// <see cref="IValueConverter"/> to convert from an <see cref="Enum"/> to a <see cref="bool"/>
	/// If the value (Enum) is equal to the specified parameter <see cref="bool"/> will be returned value True, otherwise false.
	/// </summary>
	[Preserve(AllMembers = true)]
    public class EnumViewModeConverter : IValueConverter
    {
        /// <summary>
        /// Check whether the value matches the parameter
        /// </summary>
        /// <param name="value"><see cref="Enum"/> as string<see cref="string"/></param>
        /// <param name="targetType">
        /// The parameter is not used.
        /// </param>
        /// <param name="parameter">
        /// The converter parameter to use.
        /// </param>
        /// <param name="culture">
        /// The culture to use in the converter.
        /// </param>
        /// <returns>
        /// A <see cref="bool"/> value. If the <paramref name="value"/> (Enum) is equal to the specified
        /// <paramref name="parameter"/>(<see cref="bool"/>) will be returned and false otherwise.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a non-null Enum value with a non-null parameter is compared. Anything else
            // gives false.
            if(value == null || parameter == null || !(value is Enum))
            {
                return false;
            }
            // The comparison uses the names, case-sensitive. A combined flags value whose name has
            // several parts never matches a single entry.
            string strValue = value.ToString();
            string strParam = parameter.ToString();

            var boolValue = false;

            // The parameter is a comma-separated list of names with surrounding spaces trimmed.
            // For example, "Day, Week" matches Day or Week.
            foreach(string splitButtonToCheck in strParam.Split(','))
            {
                boolValue = strValue == splitButtonToCheck.Trim();

                if(boolValue)
                {
                    break;
                }
            }

            return boolValue;
        }

        /// <summary>
        /// Throws, so this converter only suits one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
