using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using ValsaVio.AndroidHost;

namespace ValsaVio.Tests
{
    /// <summary>
    /// The app as the README starts it: the backend stand-in on a free 127.0.0.1 port, the host
    /// playing the phone, and a fresh data folder; optionally the preferences that a successful
    /// login of the sample user "demo" writes, as the app finds them on a later start.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        private static readonly Lazy<string> Backend = new Lazy<string>(() =>
        {
            var url = global::Backend.BackendServer.Start().Urls.First();
            Environment.SetEnvironmentVariable("VALSAVIO_BACKEND_URL", url);
            return url;
        });

        public static string BackendUrl => Backend.Value;

        public string DataDir { get; } = Path.Combine(Path.GetTempPath(), "valsavio-test-" + Guid.NewGuid().ToString("N"));

        public Phone Phone { get; private set; }

        public AppSession(bool signedIn = true, bool tablet = false, bool calendar = true, bool catalog = true, string domain = "DEMO")
        {
            Directory.CreateDirectory(DataDir);
            if (signedIn)
            {
                var session = new Dictionary<string, object>
                {
                    ["ValsaVio.v1.Login"] = "demo",
                    ["ValsaVio.v1.Password"] = "demo123",
                    ["ValsaVio.v1.UserFullName"] = "Max Muster",
                    ["ValsaVio.v1.UserId"] = "demo",
                    ["ValsaVio.v1.SeldenorDataUsername"] = "demo",
                    ["ValsaVio.v1.SeldenorDomain"] = domain,
                    ["ValsaVio.v1.SeldenorWebserviceURL"] = BackendUrl,
                    ["ValsaVio.v1.SeldenorUsername"] = "MMUSTER",
                    ["ValsaVio.v1.SeldenorAdrNr"] = "10042",
                    ["ValsaVio.v1.UsergroupMaster"] = "Disponent",
                    ["ValsaVio.v1.Usergroups"] = "[\"Disponent\",\"Monteur\"]",
                    ["ValsaVio.v1.Domains"] = "[\"DEMO\",\"DEMO2\"]",
                    ["ValsaVio.v1.HasCalendarLicense"] = calendar,
                    ["ValsaVio.v1.HasCatalogLicense"] = catalog,
                };
                File.WriteAllText(Path.Combine(DataDir, "preferences.json"), JsonConvert.SerializeObject(session));
            }
            Environment.SetEnvironmentVariable("VALSAVIO_BACKEND_URL", BackendUrl);
            Phone = Phone.Start(DataDir, tablet);
        }

        public string Screen => Phone.Screen();

        /// <summary>Each line as the host reads it from stdin; returns the screen after the last one.</summary>
        public string Do(params string[] lines)
        {
            foreach (var line in lines)
            {
                var note = Phone.Input(line);
                if (note != null)
                    throw new InvalidOperationException($"'{line}': {note}\n{Phone.Screen()}");
            }
            return Phone.Screen();
        }

        /// <summary>Stops the app and starts it again on the same data folder.</summary>
        public string Restart(bool tablet = false)
        {
            Phone.Dispose();
            Phone = Phone.Start(DataDir, tablet);
            return Phone.Screen();
        }

        public void Dispose()
        {
            Phone.Dispose();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
