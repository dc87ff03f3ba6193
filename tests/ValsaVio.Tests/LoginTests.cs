/*
 * Checks the sign-in and password-reset dialogs through AppSession screens, then checks the weekly
 * appointment cache, whose service and settings come from the MvvmCross container. Cache calls run
 * on the phone's UI thread through OnUi and block on their task, so each result is read before the
 * next call. After a first fetch, the webservice URL is switched to an address the tests expect to
 * fail. This shows which later calls the cache answers and which ones go to the server.
 */
using System;
using System.IO;
using System.Linq;
using MvvmCross;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;
using ValsaVio.Core.Services.Appointments;
using Xunit;

namespace ValsaVio.Tests
{
    public class LoginTests
    {
        [Fact]
        public void LoginAsksForBothFieldsRefusesAWrongPasswordAndEndsAtNoLicence()
        {
            // Without a signed-in session the app opens on the login page, and each missing field
            // is reported before the credentials are checked.
            using var app = new AppSession(signedIn: false);
            Assert.Contains("toast (Red): Bitte geben Sie Ihren Nutzernamen an", app.Do("tap Login"));
            Assert.Contains("toast (Red): Bitte geben Sie Ihr Passwort an", app.Do("type entryLogin demo", "tap Login"));
            Assert.Contains("toast (Red): Nutzername und Passwort stimmen nicht überein", app.Do("type entryPassword wrong", "tap Login"));

            // The licence check writes to standard error, so it is captured here. The original
            // writer is restored in finally, even when Do throws.
            var log = new StringWriter();
            var stderr = Console.Error;
            Console.SetError(log);
            string screen;
            try { screen = app.Do("type entryPassword demo123", "tap Login"); }
            finally { Console.SetError(stderr); }
            Assert.Contains("User has no GPS Tracker license.", log.ToString());
            // A valid user without that licence stays on the login page with the same toast.
            // Nothing is stored, as the restart shows.
            Assert.Contains("=== Anmelden ===", screen);
            Assert.Contains("toast (Red): Nutzername und Passwort stimmen nicht überein", screen);
            Assert.Contains("=== Anmelden ===", app.Restart());
        }

        [Fact]
        public void RestorePasswordStartsWithTheLoginAndClosesOnlyForAKnownUser()
        {
            using var app = new AppSession(signedIn: false);
            // The login typed on the sign-in page is carried into the reset dialog.
            Assert.Contains("entryLogin: demo", app.Do("type entryLogin demo", "tap Passwort vergessen?"));
            // In this dialog Abbrechen sends the request: an empty field asks for the address, and
            // an unknown name fails to send.
            Assert.Contains("toast (Red): Bitte geben Sie Ihre E-Mail-Adresse ein", app.Do("type entryLogin ", "tap Abbrechen"));
            Assert.Contains("toast (Red): E-Mail-Adresse konnte nicht verschickt werden", app.Do("type entryLogin nobody", "tap Abbrechen"));
            // A known address closes the dialog back to the login page with a confirmation toast.
            var screen = app.Do("type entryLogin anna@example.com", "tap Abbrechen");
            Assert.Contains("=== Anmelden ===", screen);
            Assert.Contains("toast: Ein Link zum Zurücksetzen des Passworts wurde an anna@example.com gesendet.", screen);
        }

        /// <summary>
        /// (DayOfWeek + 6) % 7 gives the days since Monday, for example 4 on a Thursday, which are
        /// then subtracted.
        /// </summary>
        private static readonly DateTime Monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));

        /// <summary>
        /// Both are resolved on the UI thread. The settings are cast to SettingsAdapter so the
        /// tests can set its properties directly.
        /// </summary>
        private static (IAppointmentsCacheService, SettingsAdapter) Services(AppSession app) =>
            app.Phone.OnUi(() => (Mvx.IoCProvider.Resolve<IAppointmentsCacheService>(), (SettingsAdapter)Mvx.IoCProvider.Resolve<ISettingsAdapter>()));

        /// <summary>
        /// With invalidate the cache refetches a week it already holds. Without it, a held week is
        /// answered from memory, as EachWeekIsFetchedOnceAlsoAcrossNewYear shows.
        /// </summary>
        private static ApiClientResponse<int, string> Week(AppSession app, IAppointmentsCacheService cache, DateTime day, bool invalidate = false) =>
            app.Phone.OnUi(() => cache.GetWeeklyAppointmentsAsync(day, invalidate)).GetAwaiter().GetResult();

        [Fact]
        public void EachWeekIsFetchedOnceAlsoAcrossNewYear()
        {
            using var app = new AppSession();
            var (cache, settings) = Services(app);
            // Data is read as the week's appointment count, since AFailedFetchKeepsTheCachedWeek
            // compares it with the cached entries of that week.
            var count = Week(app, cache, Monday).Data;
            Assert.False(Week(app, cache, new DateTime(2026, 12, 28)).HasError);
            // From here every request to the server fails, so only weeks already cached can
            // succeed.
            settings.SeldenorWebserviceURL = "http://127.0.0.1:1";
            // The Sunday six days later belongs to the same week and is answered from the cache.
            Assert.Equal(count, Week(app, cache, Monday.AddDays(6)).Data);
            // This day after the year change lies in the same Monday-based week as the Monday
            // fetched above, so it is cached. The following Monday starts a new week and fails.
            Assert.False(Week(app, cache, new DateTime(2027, 1, 1)).HasError);
            Assert.True(Week(app, cache, new DateTime(2027, 1, 4)).HasError);
        }

        [Fact]
        public void AFailedFetchKeepsTheCachedWeek()
        {
            using var app = new AppSession();
            var (cache, settings) = Services(app);
            var count = Week(app, cache, Monday, invalidate: true).Data;
            settings.SeldenorWebserviceURL = "http://127.0.0.1:1";
            // The forced refetch fails, but the entries already held for Monday to Sunday stay in
            // Cache.
            Assert.True(Week(app, cache, Monday, invalidate: true).HasError);
            Assert.Equal(count, cache.Cache.Count(a => a.Datum >= Monday && a.Datum < Monday.AddDays(7)));
        }

        [Fact]
        public void MaintenanceAppointmentsAreAskedForOnlyWhenShown()
        {
            using var app = new AppSession();
            var (cache, settings) = Services(app);
            Week(app, cache, Monday, invalidate: true);
            // Maintenance appointments are left out of the fetch while the setting is off.
            Assert.DoesNotContain(cache.Cache, a => a.PrjDescr == "Unterhalt Straßenbeleuchtung");
            settings.ShowMaintenanceAppointments = true;
            Week(app, cache, Monday, invalidate: true);
            // Once the setting is on, the refetch brings one maintenance appointment per day of
            // the week.
            Assert.Equal(7, cache.Cache.Count(a => a.PrjDescr == "Unterhalt Straßenbeleuchtung"));
        }
    }
}
