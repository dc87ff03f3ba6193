/*
 * Sends HTTP GET and POST requests over one HttpClient built on the platform's native message
 * handler. Each method builds its own HttpRequestMessage and adds a Basic Authorization header
 * only when both username and password are given. It then sends the request and, if asked, calls
 * EnsureSuccessStatusCode. Finally it either deserializes the body through IJsonConverterService
 * or hands the raw stream or response to the caller. With the throw flag false, the body of an
 * error status is still read and deserialized as T.
 */
using MvvmCross;
using ValsaVio.Core.Adapters;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace ValsaVio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public class HttpClientService : IHttpClientService
    {
        /// ~ .ctor
        public HttpClientService(IJsonConverterService jsonConverterService, INativeHttpAdapter httpAdapter)
        {
            HttpMessageHandler nativeMessageHandler = httpAdapter.HttpMessageHandler;

            this._httpClient = new HttpClient(nativeMessageHandler);

            // The timeout is set right after construction because HttpClient rejects property
            // changes once it has sent its first request.
            this._httpClient.Timeout = httpAdapter.ServerTimeout;
            this._jsonConverterService = jsonConverterService;
        }

        private readonly HttpClient _httpClient;
        private readonly IJsonConverterService _jsonConverterService;

        /// - .ctor

        AuthenticationHeaderValue GetAuthHeader(string username, string password)
        {
            return new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", username, password))));
        }

        public async Task<T> PerformPostAsync<T>(Uri requestUri, HttpContent content, string username = null, string password = null, bool throwOnUnsuccessfulStatusCode = false)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, requestUri);
            // Both values must be non-null; passing only one of them sends no header at all.
            if (username != null && password != null)
            {
                request.Headers.Authorization = GetAuthHeader(username, password);
            }

            request.Content = content;

            HttpResponseMessage response = await this._httpClient.SendAsync(request);

            if (throwOnUnsuccessfulStatusCode)
            {
                // EnsureSuccessStatusCode throws HttpRequestException for any status outside
                // 200–299, before the body is read.
                response.EnsureSuccessStatusCode();
            }

            // The stream is disposed once deserialization returns. The deserializer's StreamReader
            // also disposes it, so the stream is never reused.
            using (Stream stream = await response.Content.ReadAsStreamAsync())
            {
                return this._jsonConverterService.Deserialize<T>(stream);
            }
        }

        public async Task<T> PerformGetAsync<T>(System.Uri requestUri, string username = null, string password = null, bool throwOnUnsuccessfulStatusCode = false)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            if (username != null && password != null)
            {
                request.Headers.Authorization = GetAuthHeader(username, password);
            }

            HttpResponseMessage response = await this._httpClient.SendAsync(request);

            if (throwOnUnsuccessfulStatusCode)
            {
                response.EnsureSuccessStatusCode();
            }

            using (Stream stream = await response.Content.ReadAsStreamAsync())
            {
                return _jsonConverterService.Deserialize<T>(stream);
            }
        }

        public async Task<Stream> GetContentStreamAsync(System.Uri requestUri, string username = null, string password = null, bool throwOnUnsuccessfulStatusCode = false)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);

            if (username != null && password != null)
            {
                request.Headers.Authorization = GetAuthHeader(username, password);
            }

            HttpResponseMessage response = await this._httpClient.SendAsync(request);

            if (throwOnUnsuccessfulStatusCode)
            {
                response.EnsureSuccessStatusCode();
            }

            // The caller owns the returned stream and must dispose it.
            return await response.Content.ReadAsStreamAsync();
        }

        public async Task<HttpResponseMessage> GetHttpResponseAsync(System.Uri requestUri, string username = null, string password = null, bool throwOnUnsuccessfulStatusCode = false)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);

            if (username != null && password != null)
            {
                request.Headers.Authorization = GetAuthHeader(username, password);
            }

            HttpResponseMessage response = await this._httpClient.SendAsync(request);

            if (throwOnUnsuccessfulStatusCode)
            {
                response.EnsureSuccessStatusCode();
            }

            // The response comes back with its content unread, and the caller is responsible for
            // disposing it.
            return response;
        }
    }
}
