/*
 * Refreshes and flushes domain data, and answers asynchronously whether extended inventory info
 * and appointment groups are available.
 */
using MvvmCross;
using System.Threading.Tasks;

namespace ValsaVio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public interface ISeldenorDomainService
    {
        Task RefreshAsync();
        Task FlushAsync();
        Task<bool> IsExtendedInventoryInfoAvailableAsync();
        Task<bool> IsAppointmentGroupsFeatureAvailableAsync();
    }
}
