/*
 * Computes the first day of the week that contains a given date.
 */
using System;
using MvvmCross;

namespace ValsaVio.Core.Helpers
{
    [Preserve(AllMembers = true)]
    public static class DateTimeExtensions
    {
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            // Wednesday with a Monday start gives (3-1+7)%7 = 2 days back; the +7 keeps the result
            // non-negative.
            int diff = ((dt.DayOfWeek - startOfWeek) + 7) % 7;
            return dt.AddDays(-1 * diff).Date;
        }
    }
}
