/*
 * Records how long a named view took to load, in milliseconds.
 */
using MvvmCross;

namespace ValsaVio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IViewStatsAdapter
    {
        void LogViewLoaded(string name, long milliseconds);
    }
}
