/*
 * Backend calls for login, license lookup, password reset, user group lookup, appointment loading
 * and generic named functions. Each call returns a typed response asynchronously.
 */
using MvvmCross;
using ValsaVio.Core.Models.API;
using System;
using System.Threading.Tasks;

namespace ValsaVio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public interface IApiService
    {
        Task<LoginResponseModel> LogInAsync(LoginRequestModel request);
        Task<LicenseResponseModel> GetLicenseInfoAsync(string kundenNr, Guid userGuid);
        Task<UserPasswordLostResponseModel> ResetPasswordAsync(UserPasswordLostRequestModel request);
        Task<UsergroupResponseModel> GetUsergroupAsync(string kundenNr, string username, string password, string domain);
        /// <summary>
        /// Appointments load for a from-to range against the given webservice URL, with the domain
        /// and both usernames passed explicitly.
        /// </summary>
        Task<AppointmentsResponseModel> GetAppointmentsAsync(string webserviceUrl, string domain, string seldenorUsername, string username, string password, DateTime from, DateTime to, bool loadMaintenanceData);
        /// <summary>
        /// The caller picks TResponse, the type in which the named function's result comes back.
        /// </summary>
        Task<TResponse> ExecuteFunctionAsync<TResponse>(string webserviceUrl, string username, string password, string domain, string function);
    }
}
