/*
 * Sits in the HttpClient handler pipeline around an inner handler and passes each request and its
 * cancellation token straight through, returning the inner handler's response unchanged.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;

namespace ValsaVio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public class LoggingHandler : DelegatingHandler
    {
        /// ~ .ctor
        
        public LoggingHandler(HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
