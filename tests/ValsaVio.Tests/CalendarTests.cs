using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace ValsaVio.Tests
{
    /// <summary>Main menu, calendar, appointment details and the note/status popups, from a stored session of "demo".</summary>
    public class CalendarTests
    {
        private static readonly CultureInfo German = new CultureInfo("de-DE");

        /// <summary>
        /// Two-digit day and month and the full year, separated by dots: how the screen prints the
        /// calendar date, and what "type calendar" takes.
        /// </summary>
        private static string Day(DateTime date) => date.ToString("dd.MM.yyyy", German);

        /// <summary>
        /// DayOfWeek counts Sunday as 0, so (day + 6) % 7 is the days since Monday, and 7 minus it
        /// is 1 to 7. A Wednesday gives 2 and so 5 days ahead, a Sunday gives 1 and a Monday 7, so
        /// the result always lies in a later week.
        /// </summary>
        private static DateTime NextMonday => DateTime.Today.AddDays(7 - ((int)DateTime.Today.DayOfWeek + 6) % 7);

        [Fact]
        public void MenuShowsTheUserAndTheLicensedEntriesAndOpensThePages()
        {
            using var app = new AppSession();
            var menu = app.Do("tap menu");
            // Carriage returns are removed so the menu matches as one block, which also fixes the
            // order of the entries under the name and login.
            Assert.Contains("Max Muster\ndemo\n- Ihr Kalender\n- Personal\n- Baustellen\n- Abwesenheit\n- Inventar\n- Gruppen\n- Einstellungen\n", menu.Replace("\r", ""));

            Assert.Contains("=== ≡ Personal ===", app.Do("tap Personal"));
            app.Do("type searchBar Weber", "tap menu");
            var again = app.Do("tap Personal");
            // Coming back through the menu must still show the search that was typed before
            // leaving the page.
            Assert.Contains("=== ≡ Personal ===", again);
            Assert.Contains("searchBar: Weber", again);
        }

        [Fact]
        public void CalendarShowsOwnAppointmentsByWeekAndSwitchesMode()
        {
            using var app = new AppSession();
            var today = app.Screen;
            Assert.Contains($"calendar (Day, {Day(DateTime.Today)})", today);
            Assert.Contains("07:00-12:00 4711 - Neubau Schule Nord (#B0949494)", today);
            Assert.Contains("13:00-16:00 ↻ 4712 - Sanierung Rathaus", today);
            Assert.Contains("16:00-16:30 Notiz (#B0F06D00)", today);
            // Appointment lines start with "* " after indentation; today must show exactly three.
            Assert.Equal(3, today.Split('\n').Count(line => line.TrimStart().StartsWith("* ")));
            Assert.Contains("Neubau Schule Nord", app.Do("tap Aktualisieren"));

            var nextWeek = app.Do($"type calendar {Day(NextMonday)}");
            Assert.Contains($"* {Day(NextMonday)} 09:00-10:00 4712 - Baubesprechung Rathaus", nextWeek);
            Assert.Contains($"calendar (Day, {Day(DateTime.Today)})", app.Do("tap Heute"));

            Assert.Contains("3 Tage", app.Do("tap \\uf142"));
            Assert.Contains("calendar (MultiDay,", app.Do("tap 3 Tage"));
            app.Do("tap \\uf142");
            Assert.Contains("calendar (Day,", app.Do("back"));

            // Swaps the webservice address that AppSession stored as BackendUrl for a local one
            // the test expects to fail. The restart reads the file again, so loading the calendar
            // ends in a red toast.
            var preferences = Path.Combine(app.DataDir, "preferences.json");
            File.WriteAllText(preferences, File.ReadAllText(preferences).Replace(AppSession.BackendUrl, "http://127.0.0.1:9"));
            Assert.Contains("toast (Red): Beim Aufruf des Kalenders", app.Restart());
        }

        [Fact]
        public void AppointmentDetailsArePushedOnThePhoneAndBackReturns()
        {
            using var app = new AppSession();
            var details = app.Do("tap Neubau");
            Assert.Contains($"=== < ≡ {DateTime.Today.ToString("d MMMMM yyyy", German)} ===", details);
            Assert.Contains("4711 - Neubau Schule Nord\nSchulstraße 1, 80331 München\nNotizen\nSchlüssel beim Hausmeister abholen", details.Replace("\r", ""));
            Assert.Contains("Personal\n07:00 - 12:00\nMuster Max", details.Replace("\r", ""));
            foreach (var part in new[] { "Schmidt Anna", "Inventar", "BM-01 Bagger CAT 308", "SUB-7 Elektro Huber GmbH", "Termine", "Rohbauabnahme", "Betonage Decke EG" })
            {
                Assert.Contains(part, details);
            }
            Assert.DoesNotContain("Weber Tom", details);
            // On a phone the details are a pushed page, so back returns to the calendar.
            Assert.Contains("=== ≡ Ihr Kalender ===", app.Do("back"));
        }

        [Fact]
        public void TabletShowsAppointmentDetailsAsAPopupThatCancelCloses()
        {
            using var app = new AppSession(tablet: true);
            var popup = app.Do("tap Neubau");
            Assert.Contains($"=== popup ===\n{DateTime.Today.ToString("d MMMMM yyyy", German)}\n[Abbrechen]\n4711 - Neubau Schule Nord", popup.Replace("\r", ""));
            Assert.Contains("BM-01 Bagger CAT 308", popup);
            Assert.DoesNotContain("=== popup ===", app.Do("tap Abbrechen"));
        }

        [Fact]
        public void NoteAndStatusPopupsShowTheRowAndCancelCloses()
        {
            using var app = new AppSession();
            app.Do("tap Neubau");
            // This icon on the details page opens the staff row's note popup, which Abbrechen
            // closes; the next icon opens its status popup, which Ok closes.
            var note = app.Do("tap \\uf05a");
            Assert.Contains("=== popup ===\n[Abbrechen]\nNotiz Muster Max\nSchlüssel beim Hausmeister abholen", note.Replace("\r", ""));
            Assert.DoesNotContain("=== popup ===", app.Do("tap Abbrechen"));

            var status = app.Do("tap \\uf111");
            Assert.Contains("=== popup ===\nStatus Muster Max\n[Ok]\nBestätigt", status.Replace("\r", ""));
            Assert.DoesNotContain("=== popup ===", app.Do("tap Ok"));
        }
    }
}
