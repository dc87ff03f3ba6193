// Stands in for Mindscape.Raygun4Net (Android): crash reporting and Pulse timings. Nothing is sent
// anywhere: each report or timing is written to stderr.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Mindscape.Raygun4Net.Messages;

namespace Mindscape.Raygun4Net
{
    public enum RaygunPulseEventType
    {
        ViewLoaded,
        NetworkCall
    }

    public class RaygunClient
    {
        private bool _pulse;

        public RaygunClient(string apiKey)
        {
            ApiKey = apiKey;
        }

        public static RaygunClient Current { get; private set; }

        public string ApiKey { get; }

        /// <summary>Who later reports are about; null for nobody.</summary>
        public RaygunIdentifierMessage UserInfo { get; set; }

        public static RaygunClient Initialize(string apiKey)
        {
            Current = new RaygunClient(apiKey);
            return Current;
        }

        /// <summary>Unhandled and unobserved exceptions are reported.</summary>
        public RaygunClient AttachCrashReporting()
        {
            AppDomain.CurrentDomain.UnhandledException += (s, e) => Send(e.ExceptionObject as Exception, new[] { "UnhandledException" });
            TaskScheduler.UnobservedTaskException += (s, e) => Send(e.Exception, new[] { "UnobservedTaskException" });
            return this;
        }

        /// <summary>Pulse timings are recorded from now on (the activity is the one being timed).</summary>
        public RaygunClient AttachPulse(Activity mainActivity)
        {
            _pulse = true;
            return this;
        }

        public void Send(Exception exception, IList<string> tags = null)
        {
            if (exception == null)
            {
                return;
            }
            var user = UserInfo == null ? "" : $" user={UserInfo.Identifier} ({UserInfo.FullName})";
            Console.Error.WriteLine($"[raygun] {exception.GetType().Name}: {exception.Message} tags=[{string.Join(", ", tags ?? Array.Empty<string>())}]{user}");
        }

        public void SendPulseTimingEvent(RaygunPulseEventType eventType, string name, long milliseconds)
        {
            if (_pulse)
            {
                Console.Error.WriteLine($"[raygun] pulse {eventType} {name} {milliseconds} ms");
            }
        }
    }
}

namespace Mindscape.Raygun4Net.Messages
{
    public class RaygunIdentifierMessage
    {
        public RaygunIdentifierMessage(string user)
        {
            Identifier = user;
        }

        public string Identifier { get; set; }
        public string FullName { get; set; }
        public bool IsAnonymous { get; set; }
    }
}
