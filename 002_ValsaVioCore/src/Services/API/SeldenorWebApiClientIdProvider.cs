/*
 * Obtains and persists the per-domain client ID by running a handshake request against the
 * customer's web service. Both public methods hold one single-slot semaphore for their whole run,
 * so concurrent callers cannot create and register two different IDs. The ID is read from and
 * written to the settings adapter under the current domain, and it is saved only after the backend
 * returns ReturnCode 0. GetClientIdAsync returns a stored ID without any request, while
 * GetHandshakeDataAsync always contacts the backend.
 */
using MvvmCross;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValsaVio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public class SeldenorWebApiClientIdProvider : ISeldenorWebApiClientIdProvider
    {
        /// ~ .ctor
        public SeldenorWebApiClientIdProvider(IHttpClientService httpClientService,
            ISeldenorBackendConfigurationProvider configurationProvider,
            IDeviceInfoAdapter deviceInfoAdapter,
            IAppInfoAdapter appInfoAdapter,
            ISettingsAdapter settingsAdapter)
        {
            _httpClientService = httpClientService;
            _configurationProvider = configurationProvider;
            _deviceInfoAdapter = deviceInfoAdapter;
            _appInfoAdapter = appInfoAdapter;
            _settingsAdapter = settingsAdapter;
        }
        private readonly IHttpClientService _httpClientService;
        private readonly System.Threading.SemaphoreSlim _sessionIdSemaphore = new System.Threading.SemaphoreSlim(1);
        private readonly ISeldenorBackendConfigurationProvider _configurationProvider;
        private readonly IDeviceInfoAdapter _deviceInfoAdapter;
        private readonly IAppInfoAdapter _appInfoAdapter;
        private readonly ISettingsAdapter _settingsAdapter;
        /// - .ctor

        public async Task<Guid> GetClientIdAsync()
        {
            await _sessionIdSemaphore.WaitAsync();
            try
            {
                Guid clientId = _settingsAdapter.GetWebApiClientId(_settingsAdapter.SeldenorDomain);
                // default(Guid) marks that no ID is stored yet for this domain.
                if (clientId != default(Guid)) return clientId;

                clientId = Guid.NewGuid();
                // Handshake
                HandshakeResponseModel handshake = await _httpClientService.PerformGetAsync<HandshakeResponseModel>(GetSessionRequestUri(clientId));
                // No throw flag is passed, so an error status still has its body deserialized;
                // only a null result is rejected here.
                if (handshake == null)
                    throw new Exception("Unable to obtain client ID");

                // A non-zero ReturnCode throws with Message, or with Result when Message is null.
                // Nothing is saved, so the next call generates a fresh ID.
                if (handshake.ReturnCode != 0)
                    throw new Exception(message: handshake.Message ?? handshake.Result);

                // The ID is stored under the domain as read at this moment.
                _settingsAdapter.SetWebApiClientId(_settingsAdapter.SeldenorDomain, clientId);
                return clientId;
            }
            finally
            {
                _sessionIdSemaphore.Release();
            }
        }

        public async Task<HandshakeResponseModel> GetHandshakeDataAsync()
        {
            await _sessionIdSemaphore.WaitAsync();
            try
            {
                Guid clientId = _settingsAdapter.GetWebApiClientId(_settingsAdapter.SeldenorDomain);
                // A stored ID is reused so the handshake registers the same client again; a new ID
                // is generated only when none is stored.
                if (clientId == default(Guid)) 
                {
                    clientId = Guid.NewGuid();
                }
                HandshakeResponseModel handshake = await _httpClientService.PerformGetAsync<HandshakeResponseModel>(GetSessionRequestUri(clientId));
                // The ID is saved only on ReturnCode 0. The handshake is returned even when it is
                // null or failed, so callers must check it.
                if (handshake != null && handshake.ReturnCode == 0)
                {
                    _settingsAdapter.SetWebApiClientId(_settingsAdapter.SeldenorDomain, clientId);
                }
                return handshake;
            }
            finally
            {
                _sessionIdSemaphore.Release();
            }
        }

        private Uri GetSessionRequestUri(Guid clientId)
        {
            // The WebAPIv2 layout needs no Domain property, so the domain travels in the query
            // with the credentials. EscapedDataString escapes each value, so a password containing
            // '&' or '=' stays one parameter. The result has the form
            // "{SeldenorWebserviceURL}/webapi/v2/default?Username=…&…".
            var uriBuilder = new RestApiUriBuilder
            {
                EncodeMode = UrlEncodeMode.EscapedDataString,
                ServiceVersion = SeldenorWebServiceVersion.WebAPIv2,
                WebServiceURI = _settingsAdapter.SeldenorWebserviceURL,
                Query = new Dictionary<string, string>
                {
                    ["Username"] = _settingsAdapter.Login,
                    ["Password"] = _settingsAdapter.Password,
                    ["Domain"] = _settingsAdapter.SeldenorDomain,
                    ["Environment"] = _configurationProvider.Environment,
                    ["Action"] = "WebAPICALL",
                    ["Parameters"] = "",
                    ["Language"] = _configurationProvider.LanguageInt.ToString(),
                    ["sAppName"] = _configurationProvider.AppName,
                    ["sAppVersion"] = _appInfoAdapter.AppVersion,
                    ["sClientID"] = clientId.ToString(),
                    ["OS"] = _deviceInfoAdapter.OSInfo.Type.ToString(),
                    ["sOSVersion"] = _deviceInfoAdapter.OSInfo.Version.ToString()
                }
            };
            return uriBuilder.ToUri();
        }
    }
}
