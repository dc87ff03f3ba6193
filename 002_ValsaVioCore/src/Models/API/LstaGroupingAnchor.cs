/*
 * Note is -1 and WorkingHours is 0, so an unset value means WorkingHours.
 */
using MvvmCross;

namespace ValsaVio.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public enum LstaGroupingAnchor
    {
        Note = -1,
        WorkingHours = 0,
    }
}
