/*
 * Lets an item report whether it matches a filter string by returning true.
 */
using MvvmCross;

namespace ValsaVio.Core.Models
{
    [Preserve(AllMembers = true)]
    public interface IFilterable
    {
        bool Apply(string filter);
    }
}
