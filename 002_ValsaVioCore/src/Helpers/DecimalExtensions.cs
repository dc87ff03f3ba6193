/*
 * Parses and formats decimals with the invariant culture, so '.' is the decimal point regardless
 * of device settings.
 */
using System.Globalization;
using MvvmCross;

namespace ValsaVio.Core.Helpers
{
    [Preserve(AllMembers = true)]
    public static class DecimalExtensions
    {
        public static bool TryParse(string source, out decimal decimalValue)
        {
            return decimal.TryParse(source, NumberStyles.Any, CultureInfo.InvariantCulture, out decimalValue);
        }

        public static string ToHumanizedString(this decimal decimalValue)
        {
            // Rounds to three places and pads with zeros: 1.23456 gives "1.235", 2 gives "2.000".
            return decimalValue.ToString("0.000", CultureInfo.InvariantCulture);
        }
    }
}
