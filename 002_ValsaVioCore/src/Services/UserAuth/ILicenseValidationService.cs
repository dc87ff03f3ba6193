/*
 * Fetches the LicenseModel that belongs to a given login response, asynchronously.
 */
using MvvmCross;
using ValsaVio.Core.Models.API;
using System.Threading.Tasks;

namespace ValsaVio.Core.Services.UserAuth
{
    [Preserve(AllMembers = true)]
    public interface ILicenseValidationService
    {
        Task<LicenseModel> GetsLicenseAsync(LoginResponseModel result);
    }
}
