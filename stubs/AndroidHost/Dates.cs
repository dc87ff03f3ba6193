// The finger on a calendar: "type <x:Name> dd.MM.yyyy [HH:mm]" swipes the named RadCalendar to
// that day (and time), as a user scrolls the calendar on a device.
using System;
using System.Globalization;
using System.Linq;
using Telerik.XamarinForms.Input;

namespace ValsaVio.AndroidHost
{
    public sealed partial class Phone
    {
        private bool TypeDate(string rest)
        {
            var space = rest.IndexOf(' ');
            if (space < 0 || !DateTime.TryParseExact(rest.Substring(space + 1), new[] { "dd.MM.yyyy", "dd.MM.yyyy HH:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                return false;
            }
            var calendar = Collect().Select(l => l.Target).OfType<RadCalendar>()
                .FirstOrDefault(c => string.Equals(NameOf(c), rest.Substring(0, space), StringComparison.OrdinalIgnoreCase));
            if (calendar == null || !calendar.IsEnabled)
            {
                return false;
            }
            calendar.DisplayDate = date;
            return true;
        }
    }
}
