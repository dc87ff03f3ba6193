/*
 * Declares a linker-preserved contract that exposes the application's version string for reading.
 */
using MvvmCross;

namespace ValsaVio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IAppInfoAdapter
    {
        string AppVersion { get; }
    }
}
