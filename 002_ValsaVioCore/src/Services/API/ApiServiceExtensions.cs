/*
 * Adds an ExecuteFunctionAsync overload that reads the web service URL, login, password and domain
 * from the settings adapter on every call, so a changed setting applies to the next request, and
 * forwards them with the function name.
 */
using MvvmCross;
using ValsaVio.Core.Adapters;
using System.Threading.Tasks;

namespace ValsaVio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public static class ApiServiceExtensions
    {
        /// ~ Methods

        public static Task<TResponse> ExecuteFunctionAsync<TResponse>(this IApiService self, string function, ISettingsAdapter settingsAdapter)
        {
            string uri = settingsAdapter.SeldenorWebserviceURL;
            string username = settingsAdapter.Login;
            string password = settingsAdapter.Password;
            string domain = settingsAdapter.SeldenorDomain;

            return self.ExecuteFunctionAsync<TResponse>(uri, username, password, domain, function);
        }

        /// - Methods
    }
}
