/*
 * Sends timing stats, the reporting user and exceptions to Raygun through the static
 * RaygunClient.Current, after logging each one. One instance serves three interfaces, so network
 * stats, view stats and exception reports all go to the same client and share its user info.
 * Nothing is queued or batched here; each call goes straight to the client.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Mindscape.Raygun4Net;
using Mindscape.Raygun4Net.Messages;
using MvvmCross;
using ValsaVio.Core.Adapters;

namespace ValsaVio.Raygun
{
    /// <summary>
    /// Writes every stat and exception to its logger, then hands it to the Raygun client that
    /// MainApplication initialised.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class RaygunAdapter : INetworkStatsAdapter, IViewStatsAdapter, IExceptionReporterAdapter
    {
        private readonly ILogger _logger;

        public RaygunAdapter(ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory.CreateLogger<RaygunAdapter>();
        }

        public void LogNetworkCall(string name, long milliseconds)
        {
            _logger.LogDebug("Network call {Name} took {Milliseconds} ms", name, milliseconds);
            RaygunClient.Current.SendPulseTimingEvent(RaygunPulseEventType.NetworkCall, name, milliseconds);
        }

        public void LogViewLoaded(string name, long milliseconds)
        {
            _logger.LogDebug("View {Name} loaded in {Milliseconds} ms", name, milliseconds);
            RaygunClient.Current.SendPulseTimingEvent(RaygunPulseEventType.ViewLoaded, name, milliseconds);
        }

        public void SetUserInfo(string userId, string userFullName)
        {
            // Only the id is logged, not the full name.
            _logger.LogDebug("Reporting as user {UserId}", userId);
            // The identity is stored on the shared client, so the next SetUserInfo replaces it and
            // RemoveUserInfo clears it.
            RaygunClient.Current.UserInfo = new RaygunIdentifierMessage(userId)
            {
                FullName = userFullName,
                IsAnonymous = false
            };
        }

        public void RemoveUserInfo()
        {
            _logger.LogDebug("Reporting anonymously");
            RaygunClient.Current.UserInfo = null;
        }

        public void Log(Exception e, IList<string> tags)
        {
            // A null tag list makes string.Join throw here, before anything is sent.
            _logger.LogError(e, "Reported exception, tags: {Tags}", string.Join(", ", tags));
            RaygunClient.Current.Send(e, tags);
        }

        /// <summary>
        /// The array is passed to the list overload as its IList, so both overloads log and send
        /// the same way; a call with no tags passes an empty array, and the log then shows empty
        /// tags.
        /// </summary>
        public void Log(Exception e, params string[] tags) => Log(e, (IList<string>)tags);
    }
}
