/*
 * Checks three parts of the core through a CoreContainer. The first is the licence flags the
 * validation service derives from a queued login reply. The second is how the settings adapter
 * keeps values either in preferences or only in memory, and the third is how the URI builders
 * assemble webservice addresses. Licence and settings tests each build their own container, so
 * each starts from a fresh data folder and reply queue.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;
using ValsaVio.Core.Services.API;
using ValsaVio.Core.Services.UserAuth;
using MvvmCross;
using Xamarin.Essentials.Interfaces;
using Xunit;

namespace ValsaVio.Tests
{
    public class LicenceRulesTests
    {
        /// <summary>
        /// The same login is checked every time; only the reply text varies between cases.
        /// </summary>
        private static readonly LoginResponseModel Login = new LoginResponseModel
        {
            Data = new LoginResponseModel.DataModel { AdrNr = 10042, Guid = new[] { Guid.NewGuid() } }
        };

        private static async Task<LicenseModel> Check(string reply)
        {
            var core = new CoreContainer();
            core.Replies.Enqueue(reply);
            // The service's request takes the one queued reply; a second request would find the
            // queue empty and fail.
            return await core.Resolve<ILicenseValidationService>().GetsLicenseAsync(Login);
        }

        /// <summary>
        /// Builds a reply with ignoreAppLicenses false and one appIDs entry per pair, with the
        /// expiry written as dd.MM.yyyy. Doubled braces are literal braces in the interpolated
        /// text, so ("V_RES_APP", tomorrow) becomes
        /// {"appID":"V_RES_APP","expiredDate":"&lt;tomorrow&gt;"} in the list.
        /// </summary>
        private static string Apps(params (string Id, DateTime Expires)[] apps)
        {
            var list = new List<string>();
            foreach (var app in apps)
                list.Add($"{{\"appID\":\"{app.Id}\",\"expiredDate\":\"{app.Expires:dd.MM.yyyy}\"}}");
            return "{\"data\":{\"ignoreAppLicenses\":false,\"appIDs\":[" + string.Join(",", list) + "]}}";
        }

        [Fact]
        public async Task NoDataOrNoAppIdsIsNoLicence()
        {
            var none = await Check("{\"data\":null}");
            Assert.False(none.IsCalendarAllowed || none.IsCatalogAllowed);
            // A data object with neither appIDs nor the ignore flag grants nothing, the same as
            // null data.
            var noApps = await Check("{\"data\":{\"ignoreAppLicenses\":false}}");
            Assert.False(noApps.IsCalendarAllowed || noApps.IsCatalogAllowed);
        }

        [Fact]
        public async Task WildcardAllowsEverything()
        {
            // ignoreAppLicenses true grants both flags even with no appIDs.
            var licence = await Check("{\"data\":{\"ignoreAppLicenses\":true}}");
            Assert.True(licence.IsCalendarAllowed && licence.IsCatalogAllowed);
        }

        [Fact]
        public async Task EachAppIdGrantsItsOwnAccessAndExpiredOnesNone()
        {
            var tomorrow = DateTime.Today.AddDays(1);
            var calendar = await Check(Apps(("V_RES_APP", tomorrow)));
            Assert.True(calendar.IsCalendarAllowed);
            Assert.False(calendar.IsCatalogAllowed);

            // An id that expires today still counts, so its own expiry day is included.
            var catalog = await Check(Apps(("V_RES_APP_BF", DateTime.Today)));
            Assert.False(catalog.IsCalendarAllowed);
            Assert.True(catalog.IsCatalogAllowed);

            var full = await Check(Apps(("V_RESSPL_BF", tomorrow)));
            Assert.True(full.IsCalendarAllowed && full.IsCatalogAllowed);

            var expired = await Check(Apps(("V_RES_APP", DateTime.Today.AddDays(-1)), ("V_RES_APP_BF", DateTime.Today.AddDays(-1))));
            Assert.False(expired.IsCalendarAllowed || expired.IsCatalogAllowed);
        }
    }

    public class SettingsStoreTests
    {
        [Fact]
        public void PermanentSettingsSurviveARestartAndInMemoryOnesDoNot()
        {
            var core = new CoreContainer();
            var settings = core.Resolve<ISettingsAdapter>();
            settings.ShowMaintenanceAppointments = true;
            settings.UsePermanentSettings = false;
            // After switching to in-memory settings the stored true no longer shows, because the
            // in-memory values start from their defaults.
            Assert.False(settings.ShowMaintenanceAppointments);
            settings.TimelineInterval = TimeSpan.FromHours(2);
            Assert.Equal(TimeSpan.FromHours(2), settings.TimelineInterval);

            var domainClientId = Guid.NewGuid();
            settings.UsePermanentSettings = true;
            Assert.Equal(Guid.Empty, settings.GetWebApiClientId("DEMO"));
            settings.SetWebApiClientId("DEMO", domainClientId);

            // A new container reads the same preferences file, as the app does on its next start.
            Environment.SetEnvironmentVariable("VALSAVIO_DATA_DIR", core.DataDir);
            // Points the default path at this container's folder, so a new
            // PreferencesImplementation reads the file the adapter wrote.
            var restarted = new Xamarin.Essentials.Implementation.PreferencesImplementation();
            Assert.True(restarted.Get("ValsaVio.v1.ShowMaintenanceAppointments", false));
            // The two hours were set while in memory and never written; with the key absent, the
            // default 1 passed here comes back as well.
            Assert.Equal(1, restarted.Get("ValsaVio.v1.TimelineIntervalHours", 1));
            Assert.Equal(domainClientId, restarted.Get("MySeldenor.v1.WebApiClientId.DEMO", Guid.Empty));
        }

        [Fact]
        public void TimelineIntervalIsBoundedAndFlushResetsTheSession()
        {
            var settings = new CoreContainer().Resolve<ISettingsAdapter>();
            Assert.Equal(TimeSpan.FromHours(1), settings.TimelineInterval);
            settings.TimelineInterval = TimeSpan.FromHours(4);
            Assert.Equal(TimeSpan.FromHours(4), settings.TimelineInterval);
            Assert.Throws<ArgumentException>(() => settings.TimelineInterval = TimeSpan.FromMinutes(30));
            // A half hour and twelve and a half hours are both refused.
            Assert.Throws<ArgumentException>(() => settings.TimelineInterval = new TimeSpan(12, 30, 0));

            // Out-of-range stored values read as the default.
            Mvx.IoCProvider.Resolve<IPreferences>().Set("ValsaVio.v1.TimelineIntervalHours", 13);
            // The 13 just stored is out of range, so reading falls back to one hour instead of
            // using it.
            Assert.Equal(TimeSpan.FromHours(1), settings.TimelineInterval);

            settings.ShowMaintenanceAppointments = true;
            settings.TimelineInterval = TimeSpan.FromHours(2);
            // Flush drops the session's values, so both read as their defaults again.
            settings.Flush();
            Assert.False(settings.ShowMaintenanceAppointments);
            Assert.Equal(TimeSpan.FromHours(1), settings.TimelineInterval);
        }
    }

    public class UrlBuilderTests
    {
        /// <summary>
        /// Name holds a space and an ampersand, so each encode mode produces a different query.
        /// </summary>
        private static RestApiUriBuilder Builder(UrlEncodeMode mode, SeldenorWebServiceVersion version, string domain = "DEMO") => new RestApiUriBuilder
        {
            WebServiceURI = "http://127.0.0.1:5080",
            ServiceVersion = version,
            Domain = domain,
            EncodeMode = mode,
            Query = new Dictionary<string, string> { { "sFunction", "RESPLAN_APPOINTMENTS" }, { "Name", "a b&c" } }
        };

        [Fact]
        public void EncodeModesEscapeTheQueryValues()
        {
            // UrlEncoded writes the space as + and & as %26; v1 puts the domain into the path as
            // /webapi/DEMO/.
            Assert.Equal("http://127.0.0.1:5080/webapi/DEMO/?sFunction=RESPLAN_APPOINTMENTS&Name=a+b%26c",
                Builder(UrlEncodeMode.UrlEncoded, SeldenorWebServiceVersion.WebAPIv1).ToUri().AbsoluteUri);
            Assert.Equal("http://127.0.0.1:5080/webapi/DEMO/?sFunction=RESPLAN_APPOINTMENTS&Name=a%20b%26c",
                Builder(UrlEncodeMode.EscapedDataString, SeldenorWebServiceVersion.WebAPIv1).ToUri().AbsoluteUri);
            // With no encoding the & stays raw and splits Name into a second parameter c, while
            // Uri still turns the space into %20. v2 uses /webapi/v2/default and leaves the domain
            // out.
            Assert.Equal("http://127.0.0.1:5080/webapi/v2/default?sFunction=RESPLAN_APPOINTMENTS&Name=a%20b&c",
                Builder(UrlEncodeMode.None, SeldenorWebServiceVersion.WebAPIv2).ToUri().AbsoluteUri);
        }

        [Fact]
        public void WebApiV1NeedsADomain()
        {
            // v1 refuses an empty or null domain with InvalidOperationException, whatever the
            // encode mode.
            Assert.Throws<InvalidOperationException>(() => Builder(UrlEncodeMode.UrlEncoded, SeldenorWebServiceVersion.WebAPIv1, "").ToUri());
            Assert.Throws<InvalidOperationException>(() => Builder(UrlEncodeMode.None, SeldenorWebServiceVersion.WebAPIv1, null).ToUri());
        }

        [Fact]
        public void BackendSettingReplacesOnlyTheHost()
        {
            // The builder is made before the variable changes, so each call reads the variable
            // afresh. Its trailing slash does not double the slash before the path, and clearing
            // the variable at the end leaves no override for later tests.
            var builder = new SeldenorUriBuilder();
            Environment.SetEnvironmentVariable("VALSAVIO_BACKEND_URL", null);
            Assert.Equal("https://login.portal.example/authentication/login", builder.UriForLogin);
            Environment.SetEnvironmentVariable("VALSAVIO_BACKEND_URL", "http://127.0.0.1:5080/");
            Assert.Equal("http://127.0.0.1:5080/Settings/Setting/Organization:1&user:u&domain:DEMO&Setting:USER_ROLES",
                builder.UriForUsergroup("1", "u", "DEMO", "USER_ROLES"));
            Environment.SetEnvironmentVariable("VALSAVIO_BACKEND_URL", null);
        }
    }
}
