using System;
using System.Net.Http;
using MvvmCross;
using ValsaVio.Core.Adapters;

namespace ValsaVio.Droid.Adapters
{
    [Preserve(AllMembers = true)]
    public class NativeHttpAdapter : INativeHttpAdapter
    {
        /// <summary>
        /// Each access builds a new handler, so every HttpClient owns its own.
        /// </summary>
        public HttpMessageHandler HttpMessageHandler => new HttpClientHandler();

        public TimeSpan ServerTimeout => TimeSpan.FromSeconds(30);

        public TimeSpan MaximumExecutionTime => TimeSpan.FromMinutes(2);
    }
}
