/*
 * Builds the MvvmCross container the way the core's App.Initialize sets it up. This object is
 * registered as the HTTP, locale, exception-report and network-stats adapter, and the Droid
 * adapters supply device and app info. Requests that reach its handler are recorded in Requests,
 * and each is answered with 200 and the next text from Replies, in queue order. A temp folder
 * unique to each container is named as the data folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross;
using MvvmCross.IoC;
using ValsaVio.Core.Adapters;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValsaVio.Tests
{
    /// <summary>
    /// The core as Core.App.Initialize registers it, with the Droid device adapters and the smallest others a test needs:
    /// the HTTP handler answers each request with the next queued JSON text.
    /// </summary>
    public sealed class CoreContainer : HttpMessageHandler, INativeHttpAdapter, ILocaleAdapter, IExceptionReporterAdapter, INetworkStatsAdapter
    {
        public readonly Queue<string> Replies = new Queue<string>();
        public readonly List<Uri> Requests = new List<Uri>();
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "valsavio-core-" + Guid.NewGuid().ToString("N"));

        public CoreContainer()
        {
            // Set before the core is initialized, so a PreferencesImplementation built on the
            // default path during that step lands in this container's folder.
            Environment.SetEnvironmentVariable("VALSAVIO_DATA_DIR", DataDir);
            var ioc = MvxIoCProvider.Initialize();
            ioc.RegisterSingleton<ILoggerFactory>(NullLoggerFactory.Instance);
            ioc.RegisterSingleton<INativeHttpAdapter>(this);
            ioc.RegisterSingleton<ILocaleAdapter>(this);
            ioc.RegisterSingleton<IExceptionReporterAdapter>(this);
            ioc.RegisterSingleton<INetworkStatsAdapter>(this);
            ioc.RegisterType<IDeviceInfoAdapter, ValsaVio.Droid.Adapters.DeviceInfoAdapter>();
            ioc.RegisterType<IAppInfoAdapter, ValsaVio.Droid.Adapters.AppInfoAdapter>();
            new ValsaVio.Core.App().Initialize();
        }

        public T Resolve<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Requests.Add(request.RequestUri);
            // An empty queue makes Dequeue throw InvalidOperationException, so a test must enqueue
            // one reply for each request it expects.
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(Replies.Dequeue()) });
        }

        /// <summary>
        /// Handed out as the adapter's handler, so requests sent through it reach SendAsync above.
        /// </summary>
        public HttpMessageHandler HttpMessageHandler => this;
        public TimeSpan ServerTimeout => TimeSpan.FromSeconds(10);
        public TimeSpan MaximumExecutionTime => TimeSpan.FromSeconds(10);
        public CultureInfo CurrentCultureInfo => new CultureInfo("de-DE");
        /// <summary>
        /// Reporting and user-info calls are accepted and dropped.
        /// </summary>
        public void SetUserInfo(string userId, string userFullName) { }
        public void RemoveUserInfo() { }
        public void Log(Exception e, IList<string> tags) { }
        public void Log(Exception e, params string[] tags) { }
        public void LogNetworkCall(string name, long milliseconds) { }
    }
}
