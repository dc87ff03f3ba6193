/*
 * Drives the settings page through AppSession: the company identifier, the calendar interval, the
 * maintenance switch, logging out and resuming. Each change is checked where it takes effect, on
 * the calendar, inventory, groups and login pages reached from the side menu. To force a failure,
 * the backend address is replaced through the VALSAVIO_BACKEND_URL environment variable and then
 * set back to AppSession.BackendUrl.
 */
using System;
using System.Text;
using Xunit;

namespace ValsaVio.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void PickingAnotherDomainShowsItsAppointments_CancelOrAFailedFetchKeepsTheOldOne()
        {
            using var app = new AppSession();
            var sheet = app.Do("tap menu", "tap Einstellungen", "tap DEMO");
            // Tapping the current identifier opens a choice of both sample domains and a cancel
            // button.
            Assert.Contains("dialog: Wählen Sie eine neue Firmenkennung\n  ( DEMO )\n  ( DEMO2 )\n  ( Abbrechen )", sheet);
            // The trailing space keeps DEMO from matching the start of DEMO2.
            Assert.Contains("Firmenkennung\nDEMO ", app.Do("tap Abbrechen"));

            // With this address the switch is expected to fail. The variable is restored in
            // finally so the next steps and later tests reach the sample backend again.
            Environment.SetEnvironmentVariable("VALSAVIO_BACKEND_URL", "http://127.0.0.1:1");
            string failed;
            try { failed = app.Do("tap DEMO", "tap DEMO2"); }
            finally { Environment.SetEnvironmentVariable("VALSAVIO_BACKEND_URL", AppSession.BackendUrl); }
            Assert.Contains("toast (Red): Die Konfiguration konnte wegen eines Fehlers nicht geupdatet werden", failed);
            Assert.Contains("Firmenkennung\nDEMO ", failed);

            Assert.Contains("Firmenkennung\nDEMO2 ", app.Do("tap DEMO", "tap DEMO2"));
            // After the switch the calendar shows DEMO2's project and none of DEMO's.
            var calendar = app.Do("tap menu", "tap Ihr Kalender");
            Assert.Contains("5001 - Lagerhalle Süd", calendar);
            Assert.DoesNotContain("4711", calendar);
        }

        [Fact]
        public void TheChosenIntervalIsUsedByTheCalendarInventoryAndGroupsPages()
        {
            using var app = new AppSession();
            var settings = app.Do("tap menu", "tap Einstellungen");
            Assert.Contains("Version\n1.0.0", settings);
            // Tapping the current interval lists the three choices.
            Assert.Contains("( 1:00 )\n  ( 2:00 )\n  ( 4:00 )", app.Do("tap 1:00"));
            Assert.Contains("Kalender-Intervall\n4:00 ", app.Do("tap 4:00"));
            // Each calendar page uses the chosen interval when opened.
            Assert.Contains("interval 4:00", app.Do("tap menu", "tap Ihr Kalender"));
            Assert.Contains("interval 4:00", app.Do("tap menu", "tap Inventar"));
            Assert.Contains("interval 4:00", app.Do("tap menu", "tap Gruppen"));
        }

        [Fact]
        public void SwitchingOnMaintenanceAppointmentsShowsThemInTheCalendar()
        {
            using var app = new AppSession();
            var start = app.Screen;
            Assert.Contains("4711", start);
            Assert.DoesNotContain("Unterhalt", start);
            // The checkbox is the maintenance switch, and afterwards the calendar lists the
            // maintenance appointment.
            Assert.Contains("checkbox: [x]", app.Do("tap menu", "tap Einstellungen", "tap checkbox"));
            Assert.Contains("17:00-18:00 9001 - Unterhalt Straßenbeleuchtung", app.Do("tap menu", "tap Ihr Kalender"));
        }

        [Fact]
        public void LoggingOutShowsTheLoginPagePrefilled_AndARestartStartsThere()
        {
            using var app = new AppSession();
            app.Do("tap menu", "tap Einstellungen");
            var seen = new StringBuilder();
            // The loading text is gone by the time Do returns, so every frame after each
            // main-looper message is collected. The handler is removed right after the tap.
            Action frame = () => seen.Append(app.Phone.Screen());
            Android.OS.Looper.MainLooper.AfterMessage += frame;
            var screen = app.Do("tap Abmelden");
            Android.OS.Looper.MainLooper.AfterMessage -= frame;
            Assert.Contains("loading: Sie werden ausgeloggt", seen.ToString());
            Assert.Contains("=== Anmelden ===", screen);
            // The login page keeps the signed-out user's name.
            Assert.Contains("entryLogin: demo", screen);
            Assert.Contains("=== Anmelden ===", app.Restart());
        }

        [Fact]
        public void OnResumeTheMenuRechecksTheGroupsEntryAndTheCalendarRefreshes()
        {
            using var app = new AppSession(domain: "DEMO2");
            // Switching from DEMO2 to DEMO does not add Gruppen to the open menu. Only a resume
            // makes the menu recheck, and the calendar then shows DEMO's appointments.
            Assert.DoesNotContain("- Gruppen", app.Do("tap menu", "tap Einstellungen", "tap DEMO2", "tap DEMO", "tap menu"));
            app.Do("tap Ihr Kalender", "resume");
            var screen = app.Do("tap menu");
            Assert.Contains("- Gruppen", screen);
            Assert.Contains("4711 - Neubau Schule Nord", screen);
        }
    }
}
