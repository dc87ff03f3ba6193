/*
 * HTTP GET and POST helpers that return a typed result, a content stream or the raw response.
 * Credentials are optional, and by default an unsuccessful status code does not throw.
 */
using MvvmCross;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace ValsaVio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public interface IHttpClientService
    {
        /// <summary>
        /// Only POST takes a request body, passed as HttpContent.
        /// </summary>
        Task<T> PerformPostAsync<T>(Uri requestUri, HttpContent content, string username = null, string password = null, bool throwOnUnsuccessfulStatusCode = false);
        Task<T> PerformGetAsync<T>(Uri requestUri, string username = null, string password = null, bool throwOnUnsuccessfulStatusCode = false);
        Task<Stream> GetContentStreamAsync(Uri requestUri, string username = null, string password = null, bool throwOnUnsuccessfulStatusCode = false);
        Task<HttpResponseMessage> GetHttpResponseAsync(Uri requestUri, string username = null, string password = null, bool throwOnUnsuccessfulStatusCode = false);
    }
}
