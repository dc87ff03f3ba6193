/*
 * The calendar shows either a single day or several days.
 */
using MvvmCross;

namespace ValsaVio.Core.ViewModels.Calendar
{
    [Preserve(AllMembers = true)]
    public enum SupportedCalendarMode
    {
        Day,
        MultiDay
    }
}
