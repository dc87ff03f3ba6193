// Stands in for the vendor's web service: the login portal (login, password reset), the licence
// server (always refuses), the settings service (user group) and the WebAPI (handshake,
// RESPLAN_APPOINTMENTS). Every answer is computed from the request and data.json beside it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Backend
{
    public static class Program
    {
        public static void Main(string[] args) => BackendServer.Build(args).Run();
    }

    public static class BackendServer
    {
        // Field names go out exactly as written (no camelCase), umlauts unescaped.
        private static readonly JsonSerializerOptions AsWritten = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        // Fields of data.json appointments that never go on the wire.
        private static readonly string[] DataOnly = { "Tage", "Owner", "Unterhalt", "OrgTagVon", "OrgTagBis" };

        public static string DefaultDataFile => Path.Combine(Path.GetDirectoryName(typeof(BackendServer).Assembly.Location), "data.json");

        /// <summary>Starts the server in-process (port 0 = a free port) without console logging.
        /// Its address is <c>app.Urls.First()</c>; stop it with <c>await app.DisposeAsync()</c>.</summary>
        public static WebApplication Start(string url = "http://127.0.0.1:0", string dataFile = null)
        {
            WebApplication app = Build(new[] { "--urls", url }, dataFile, quiet: true);
            app.Start();
            return app;
        }

        public static WebApplication Build(string[] args, string dataFile = null, bool quiet = false)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            if (quiet)
            {
                builder.Logging.ClearProviders();
            }
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }
            JsonNode data = JsonNode.Parse(File.ReadAllText(dataFile ?? DefaultDataFile));
            WebApplication app = builder.Build();
            Map(app, data);
            return app;
        }

        private static void Map(WebApplication app, JsonNode data)
        {
            JsonArray users = data["users"].AsArray();
            JsonArray domains = data["domains"].AsArray();

            JsonNode User(string login) => users.FirstOrDefault(u => Same(S(u, "login"), login));
            JsonNode LoggedIn(string login, string password) => User(login) is JsonNode u && S(u, "password") == password ? u : null;
            JsonNode UserDomain(JsonNode user, string name) => user?["domains"].AsArray().FirstOrDefault(d => Same(S(d, "name"), name));
            JsonNode Domain(JsonNode user, string name) => UserDomain(user, name) == null ? null : domains.FirstOrDefault(d => Same(S(d, "name"), name));

            app.MapPost("/authentication/login", (HttpRequest request, JsonObject body) =>
            {
                JsonNode user = LoggedIn(S(body, "username"), S(body, "password"));
                if (user == null)
                {
                    return Json(new { isSuccess = false, result = "Benutzername oder Passwort ist falsch.", data = (object)null });
                }
                return Json(new
                {
                    isSuccess = true,
                    result = (string)null,
                    data = new
                    {
                        adrNr = user["adrNr"].GetValue<int>(),
                        guid = user["guid"],
                        dblibWebSrvcURI = request.Scheme + "://" + request.Host,
                        username = S(user, "login"),
                        name = S(user, "name"),
                        prename = S(user, "prename"),
                        seldenorUserUsername = S(user, "seldenorUserUsername"),
                        seldenorUserPassword = S(user, "seldenorUserPassword"),
                        domains = user["domains"].AsArray().Select(d => new { name = S(d, "name") })
                    }
                });
            });

            app.MapPost("/authentication/PWResetRequest", (JsonObject body) =>
            {
                string who = S(body, "userName_or_email");
                JsonNode user = users.FirstOrDefault(u => !string.IsNullOrEmpty(who) && (Same(S(u, "login"), who) || Same(S(u, "email"), who)));
                return user == null
                    ? Json(new { isSuccess = false, result = "Benutzername oder E-Mail-Adresse unbekannt." })
                    : Json(new { isSuccess = true, result = "Ein Link zum Zurücksetzen des Passworts wurde an " + S(user, "email") + " gesendet." });
            });

            // The licence server: no licence data for anyone.
            app.MapGet("/workspace/{adrNr}/{guid}/Licenseinfos", (string adrNr, string guid) =>
                Json(new { isSuccess = false, result = "Keine Lizenzdaten für " + adrNr + "/" + guid + ".", data = (object)null }));

            // /Settings/Setting/Organization:{adrNr}&user:{login}&domain:{domain}&Setting:{setting}
            app.MapGet("/Settings/Setting/{spec}", (string spec) =>
            {
                Dictionary<string, string> p = spec.Split('&').Select(part => part.Split(':', 2))
                    .GroupBy(kv => kv[0], StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.Last().ElementAtOrDefault(1), StringComparer.OrdinalIgnoreCase);
                JsonNode user = User(p.GetValueOrDefault("user"));
                JsonNode domain = UserDomain(user, p.GetValueOrDefault("domain"));
                if (user == null || S(user, "adrNr") != p.GetValueOrDefault("Organization") || domain == null)
                {
                    return Json(new { isSuccess = false, errorMessage = "Keine Einstellung für diesen Benutzer und diese Domäne.", data = (object)null });
                }
                if (p.GetValueOrDefault("Setting") != "USER_ROLES")
                {
                    return Json(new { isSuccess = false, errorMessage = "Unbekannte Einstellung " + p.GetValueOrDefault("Setting") + ".", data = (object)null });
                }
                return Json(new { isSuccess = true, errorMessage = (string)null, data = new { valueText = S(domain, "userGroup"), valueArray = domain["roles"] } });
            });

            // The handshake: credentials and domain in the query, a client id chosen by the app.
            app.MapGet("/webapi/v2/default", (HttpRequest request) =>
            {
                IQueryCollection q = request.Query;
                JsonNode user = LoggedIn(q["Username"], q["Password"]);
                JsonNode domain = Domain(user, q["Domain"]);
                (int code, string message) = user == null ? (1, "Anmeldung fehlgeschlagen.")
                    : domain == null ? (2, "Unbekannte Domäne " + q["Domain"] + ".")
                    : q["Action"] != "WebAPICALL" ? (3, "Unbekannte Aktion " + q["Action"] + ".")
                    : !Guid.TryParse(q["sClientID"], out _) ? (4, "Ungültige Client-ID.")
                    : (0, "OK");
                return Json(new
                {
                    ReturnCode = code,
                    Message = message,
                    ServerVersion = code == 0 ? S(domain, "serverVersion") : null,
                    SeldenorMobileDataVersion = code == 0 ? domain["dataVersion"].GetValue<int>() : 0,
                    isSuccess = code == 0,
                    Result = code == 0 ? "OK" : "ERROR"
                });
            });

            // WebAPI v1 functions of one domain, Basic auth with the portal login.
            app.MapGet("/webapi/{domain}", (string domain, HttpRequest request, HttpResponse response) =>
            {
                JsonNode user = BasicAuthUser(request, LoggedIn);
                if (user == null)
                {
                    response.Headers.WWWAuthenticate = "Basic realm=\"webapi\"";
                    return Results.StatusCode(StatusCodes.Status401Unauthorized);
                }
                IQueryCollection q = request.Query;
                JsonNode domainData = Domain(user, domain);
                bool datesOk = TryDate(q["DateFrom"], out DateTime from) & TryDate(q["DateTo"], out DateTime to);
                string error = q["sFunction"] != "RESPLAN_APPOINTMENTS" ? "Unbekannte Funktion " + q["sFunction"] + "."
                    : domainData == null ? "Unbekannte Domäne " + domain + "."
                    : !datesOk || to < from ? "Ungültiger Zeitraum (DateFrom/DateTo im Format dd.MM.yyyy)."
                    : null;
                if (error != null)
                {
                    return Json(new { StatusCode = 1, StatusMessage = error, Appointments = (object)null });
                }
                bool maintenance = bool.TryParse(q["LoadUnterhaltData"], out bool m) && m;
                string me = q["SeldenorUsername"];
                DateTime monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
                var appointments = new List<JsonNode>();
                foreach (JsonNode a in domainData["appointments"].AsArray())
                {
                    if (a["Unterhalt"]?.GetValue<bool>() == true && !maintenance)
                    {
                        continue;
                    }
                    foreach (int day in a["Tage"].AsArray().Select(t => t.GetValue<int>()))
                    {
                        DateTime date = monday.AddDays(day);
                        if (date < from || date > to)
                        {
                            continue;
                        }
                        JsonObject o = a.DeepClone().AsObject();
                        o["IsMyAppointment"] = !string.IsNullOrEmpty(me) && Same(S(a, "Owner"), me);
                        o["Datum"] = Text(date);
                        if (a["OrgTagVon"] != null)
                        {
                            o["OrgDatumVon"] = Text(monday.AddDays(a["OrgTagVon"].GetValue<int>()));
                        }
                        if (a["OrgTagBis"] != null)
                        {
                            o["OrgDatumBis"] = Text(monday.AddDays(a["OrgTagBis"].GetValue<int>()));
                        }
                        foreach (string key in DataOnly)
                        {
                            o.Remove(key);
                        }
                        appointments.Add(o);
                    }
                }
                return Json(new { StatusCode = 0, StatusMessage = "OK", Appointments = appointments });
            });
        }

        private static JsonNode BasicAuthUser(HttpRequest request, Func<string, string, JsonNode> loggedIn)
        {
            string header = request.Headers.Authorization;
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            try
            {
                string[] pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())).Split(':', 2);
                return pair.Length == 2 ? loggedIn(pair[0], pair[1]) : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static IResult Json(object value) => Results.Json(value, AsWritten);

        private static string S(JsonNode node, string key) => node?[key]?.ToString();

        private static bool Same(string a, string b) => a != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        private static string Text(DateTime date) => date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);

        private static bool TryDate(string text, out DateTime date) =>
            DateTime.TryParseExact(text, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
    }
}
