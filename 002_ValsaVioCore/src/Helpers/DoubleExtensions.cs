/*
 * Parses and formats doubles with the invariant culture, independent of device settings.
 */
using System.Globalization;
using MvvmCross;

namespace ValsaVio.Core.Helpers
{
    [Preserve(AllMembers = true)]
    public static class DoubleExtensions
    {
        public static double Parse(string source)
        {
            // Unlike a TryParse, invalid text throws FormatException; NumberStyles.Any also
            // accepts exponents, currency symbols and group separators.
            return double.Parse(source, NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        public static string ToHumanizedString(this double doubleValue)
        {
            return doubleValue.ToString("0.000", CultureInfo.InvariantCulture);
        }
    }
}
