/*
 * Declares a linker-preserved contract for reading and setting a running state.
 */
using MvvmCross;

namespace ValsaVio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IActivityIndicatorViewAdapter
    {
        bool IsRunning { get; set; }
    }
}
