/*
 * Builds and sends the app's backend calls through IHttpClientService. Portal calls for login,
 * password reset, license and user-group data take fixed addresses from ISeldenorUriBuilder and
 * send no credentials. Appointment and generic function calls instead build a WebAPIv1 address on
 * the customer's web service with RestApiUriBuilder and send Basic authentication from the given
 * username and password. Every call passes true as the throw flag, so a non-success HTTP status
 * faults the returned task rather than yielding a deserialized body.
 */
using MvvmCross;
using Newtonsoft.Json;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace ValsaVio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public sealed class ApiService : IApiService
    {
        /// ~ .ctor

        public ApiService(IHttpClientService httpClientService, ISeldenorUriBuilder uriBuilder)
        {
            _httpClientService = httpClientService;
            _serializer = new JsonSerializer();
            _uriBuilder = uriBuilder;
        }


        private IHttpClientService _httpClientService;

        /// - .ctor
        /// ~ Methods

        private readonly JsonSerializer _serializer;
        private readonly ISeldenorUriBuilder _uriBuilder;
        private AuthenticationHeaderValue GetAuthHeader(string username, string password)
        {
            // The Basic value is the Base64 of UTF-8 "username:password"; for example "u" and "p"
            // give "u:p", which encodes to "dTpw".
            return new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", username, password))));
        }

        public Task<LoginResponseModel> LogInAsync(LoginRequestModel request)
        {
            string url = _uriBuilder.UriForLogin;
            // The body is the request model serialized by JsonConvert as UTF-8 JSON. The two nulls
            // leave out the Authorization header, because HttpClientService adds it only when both
            // username and password are non-null.
            var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
            return _httpClientService.PerformPostAsync<LoginResponseModel>(new Uri(url), content, null, null, true);
        }

        public Task<LicenseResponseModel> GetLicenseInfoAsync(string kundenNr, Guid userGuid)
        {
            // The license filter is always true here, which UriForLicenseInfo writes as
            // LicRequestFilter=1. A null kundenNr throws ArgumentNullException there, before any
            // request is sent.
            string uri = _uriBuilder.UriForLicenseInfo(kundenNr, userGuid, true);
            return _httpClientService.PerformGetAsync<LicenseResponseModel>(new Uri(uri), null, null, true);
        }

        public Task<UserPasswordLostResponseModel> ResetPasswordAsync(UserPasswordLostRequestModel request)
        {
            string url = _uriBuilder.UriForPasswordReset;
            var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");

            return _httpClientService.PerformPostAsync<UserPasswordLostResponseModel>(new Uri(url), content, null, null, true);
        }

        public Task<UsergroupResponseModel> GetUsergroupAsync(string kundenNr, string username, string password, string domain)
        {
            // Username and domain are carried in the address itself, with the setting name
            // USER_ROLES, and no Authorization header is sent.
            string uri = _uriBuilder.UriForUsergroup(kundenNr, username, domain, "USER_ROLES");

            return _httpClientService.PerformGetAsync<UsergroupResponseModel>(new Uri(uri), null, null, true);
        }


        public Task<AppointmentsResponseModel> GetAppointmentsAsync(string webserviceUrl, string domain, string seldenorUsername, string username, string password, DateTime from, DateTime to, bool loadMaintenanceData)
        {

            // Dots in the format are literal and the time of day is dropped; day 5 of month 3
            // becomes "05.03." followed by the four-digit year.
            var query = new Dictionary<string, string>
            {
                ["sFunction"] = "RESPLAN_APPOINTMENTS",
                ["DateFrom"] = from.ToString("dd.MM.yyyy"),
                ["DateTo"] = to.ToString("dd.MM.yyyy"),
                ["SeldenorUsername"] = seldenorUsername
            };

            // The parameter is added only when the flag is true, with bool.ToString giving "True".
            // When the flag is false the parameter is absent rather than "False".
            if (loadMaintenanceData)
            {
                query.Add("LoadUnterhaltData", loadMaintenanceData.ToString());
            }

            // Mode None puts the query values into the address unescaped. WebAPIv1 requires a
            // non-empty domain, or ToUri throws InvalidOperationException.
            var uriBuilder = new RestApiUriBuilder
            {
                EncodeMode = UrlEncodeMode.None,
                WebServiceURI = webserviceUrl,
                ServiceVersion = SeldenorWebServiceVersion.WebAPIv1,
                Domain = domain,
                Query = query
            };

            Uri uri = uriBuilder.ToUri();

            return _httpClientService.PerformGetAsync<AppointmentsResponseModel>(uri, username, password, true);
        }

        /// <summary>
        /// Uses the same address shape as GetAppointmentsAsync but with only sFunction in the
        /// query. TResponse is whatever type the JSON body is deserialized into.
        /// </summary>
        public Task<TResponse> ExecuteFunctionAsync<TResponse>(string webserviceUrl, string username, string password, string domain, string function)
        {
            var query = new Dictionary<string, string>
            {
                ["sFunction"] = function
            };

            var uriBuilder = new RestApiUriBuilder
            {
                EncodeMode = UrlEncodeMode.None,
                WebServiceURI = webserviceUrl,
                ServiceVersion = SeldenorWebServiceVersion.WebAPIv1,
                Domain = domain,
                Query = query
            };

            Uri uri = uriBuilder.ToUri();

            return _httpClientService.PerformGetAsync<TResponse>(uri, username, password, true);
        }

        /// - Methods
    }
}
