/*
 * Walks the staff, employee calendar, construction site and absence pages from the side menu and
 * checks where texts fall on the rendered screen. InOrder asserts that parts appear in sequence,
 * which is how group headings and the rows under them are checked. Day builds the calendar command
 * and Long builds page headers, and NextMonday reaches the week after the sample week. Note and
 * status popups are opened by tapping the glyph constants and closed with back.
 */
using System;
using System.Globalization;
using Xunit;

namespace ValsaVio.Tests
{
    /// <summary>
    /// Staff, employee calendar, construction sites (and their details) and absences, from the
    /// side menu with the sample data; every sample entry repeats on each day of the current week,
    /// and one staff entry ("Baubesprechung Rathaus") lies on next week's Monday.
    /// </summary>
    public class StaffSitesAbsencesTests
    {
        // Icon-font glyphs as the screen prints them (and a tap names them).
        private const string Note = "\\uf05a", Status = "\\uf111", Mode = "\\uf142";

        private static readonly DateTime Today = DateTime.Today;
        /// <summary>
        /// The days to next Monday are 7 minus the days since this week's Monday. A Wednesday gives
        /// 7 - 2 = 5, and a Monday gives a full 7, never 0.
        /// </summary>
        private static readonly DateTime NextMonday = Today.AddDays(7 - ((int)Today.DayOfWeek + 6) % 7);

        /// <summary>
        /// InvariantCulture keeps the output the same whatever culture the machine runs under.
        /// </summary>
        private static string Day(DateTime date) => date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);

        /// <summary>
        /// German month names and a day without a leading zero, as the page headers print them.
        /// </summary>
        private static string Long(DateTime date) => date.ToString("d MMMM yyyy", new CultureInfo("de-DE"));

        /// <summary>Each part must appear after the one before it.</summary>
        private static void InOrder(string screen, params string[] parts)
        {
            // Each search starts after the end of the previous match, so parts cannot overlap or
            // match out of order. A failure message includes the whole screen.
            var at = 0;
            foreach (var part in parts)
            {
                var i = screen.IndexOf(part, at, StringComparison.Ordinal);
                Assert.True(i >= 0, $"'{part}' not found after position {at}:\n{screen}");
                at = i + part.Length;
            }
        }

        [Fact]
        public void StaffListsTheDayFiltersChangesDateAndOpensNoteAndStatus()
        {
            using var app = new AppSession();
            // Headings come in key order, each followed by its rows: notes, then working times,
            // then the numbered absence groups.
            var screen = app.Do("tap menu", "tap Personal");
            InOrder(screen, "=== ≡ Personal ===", "- Notizen", "Muster Max / Fahrzeug", "- Arbeitszeiten", "Schmidt Anna", "- 5 Schulung", "Weber Tom");

            // A lower-case search finds the capitalised name.
            screen = app.Do("type searchBar anna");
            Assert.Contains("Schmidt Anna", screen);
            Assert.DoesNotContain("Weber Tom", screen);

            // An empty search clears the filter. Next Monday has only the one meeting, and the day
            // after has nothing.
            screen = app.Do("type searchBar", $"type calendar {Day(NextMonday)}");
            Assert.Contains("- 09:00 - 10:00 | Muster Max", screen);
            Assert.DoesNotContain("Schmidt Anna", screen);
            Assert.Contains("Kein Personal gefunden", app.Do($"type calendar {Day(NextMonday.AddDays(1))}"));
            // Heute returns to today, and Aktualisieren reloads the same day.
            Assert.Contains("Schmidt Anna", app.Do("tap Heute"));
            Assert.Contains("Schmidt Anna", app.Do("tap Aktualisieren"));

            // The note and status glyphs open popups titled with the popup's type and the row's
            // name.
            screen = app.Do("tap " + Note);
            InOrder(screen, "=== popup ===", "Notiz Muster Max", "Transporter zum TÜV bringen");
            screen = app.Do("back", "tap " + Status);
            InOrder(screen, "=== popup ===", "Status Muster Max", "Bestätigt");

            // An absence without a status text has no dot to tap.
            app.Do("back", "type searchBar wolf");
            // Input is expected to give a non-null result for a tap whose glyph is not on the
            // screen.
            Assert.NotNull(app.Phone.Input("tap " + Status));
        }

        [Fact]
        public void TappingAStaffRowOpensThatEmployeesCalendar()
        {
            using var app = new AppSession();
            // Tapping a staff row opens that person's calendar, headed by the name and the long
            // date, and it shows only that person's appointments.
            var screen = app.Do("tap menu", "tap Personal", "tap Schmidt Anna");
            Assert.Contains($"=== < ≡ Schmidt Anna ({Long(Today)}) ===", screen);
            Assert.Contains("07:00-15:30 4711 - Neubau Schule Nord", screen);
            Assert.DoesNotContain("Sanierung Rathaus", screen);

            // Next Monday holds none of those appointments.
            screen = app.Do($"type calendar {Day(NextMonday)}");
            Assert.Contains($"Schmidt Anna ({Long(NextMonday)})", screen);
            Assert.DoesNotContain("Neubau Schule Nord", screen);
            Assert.Contains("Neubau Schule Nord", app.Do("tap Heute", "tap Aktualisieren"));

            // Every loaded appointment of hers: the seven days of this week.
            screen = app.Do("tap " + Mode, "tap 3 Tage");
            Assert.Contains("calendar (MultiDay,", screen);
            // Splitting yields one piece more than there are occurrences, so 7 means one entry on
            // each day of the week.
            Assert.Equal(7, screen.Split("07:00-15:30 4711 - Neubau Schule Nord").Length - 1);

            // The tap hits the first of the seven, this week's Monday, and opens its details
            // headed by that date.
            screen = app.Do("tap Neubau Schule Nord");
            InOrder(screen, $"=== < ≡ {Long(NextMonday.AddDays(-7))} ===", "4711 - Neubau Schule Nord", "Schulstraße 1, 80331 München");
        }

        [Fact]
        public void ConstructionSitesListTheDaysSitesAndNotesAndFilter()
        {
            using var app = new AppSession();
            // Sites come first under one heading and notes follow, and Werkzeugausgabe is not
            // listed.
            var screen = app.Do("tap menu", "tap Baustellen");
            InOrder(screen, "=== ≡ Baustellen ===", "- Baustellen", "- 4711 - Neubau Schule Nord", "- 4712 - Sanierung Rathaus",
                "- Notizen", " - Zufahrt Schulstraße gesperrt / Bauleitung");
            Assert.DoesNotContain("Werkzeugausgabe", screen);

            screen = app.Do("type searchBar schule");
            Assert.Contains("Neubau Schule Nord", screen);
            Assert.DoesNotContain("Sanierung Rathaus", screen);

            // Clearing the search brings the note back so its glyph can be tapped.
            screen = app.Do("type searchBar", "tap " + Note);
            InOrder(screen, "=== popup ===", "Notiz Zufahrt Schulstraße gesperrt", "Anlieferung über die Gartenstraße");

            // Next Monday shows only the meeting under project 4712.
            screen = app.Do("back", $"type calendar {Day(NextMonday)}");
            Assert.Contains("- 4712 - Baubesprechung Rathaus", screen);
            Assert.DoesNotContain("Neubau Schule Nord", screen);
            Assert.Contains("Keine Baustellen gefunden", app.Do($"type calendar {Day(NextMonday.AddDays(1))}"));
            Assert.Contains("Neubau Schule Nord", app.Do("tap Heute", "tap Aktualisieren"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ASitesDetailsShowItsStaffAndInventoryAndANotesText(bool tablet)
        {
            using var app = new AppSession(tablet: tablet);
            // On a tablet the details open as a popup headed by today's long date and the menu
            // step is skipped. On a phone they push a page with a back mark.
            var screen = app.Do(tablet ? new[] { "tap Baustellen", "tap Sanierung Rathaus" } : new[] { "tap menu", "tap Baustellen", "tap Sanierung Rathaus" });
            InOrder(screen, tablet ? $"=== popup ===\n{Long(Today)}" : $"=== < ≡ {Long(Today)} ===", "4712 - Sanierung Rathaus",
                "Marktplatz 5, 80331 München", "Personal", "Muster Max", "5 Schulung", "Weber Tom", "Inventar", "KR-02 Kran Liebherr 42K");
            // Staff not booked on this site are left out.
            Assert.DoesNotContain("Schmidt Anna", screen);

            // The note's details list its address, the name shown after the slash in the list row,
            // and the time range before its text.
            screen = app.Do("back", "tap Zufahrt");
            InOrder(screen, tablet ? "=== popup ===" : "=== < ≡", "Zufahrt Schulstraße gesperrt", "Schulstraße 1, 80331 München", "Bauleitung",
                "06:00 - 18:00 Anlieferung über die Gartenstraße");
        }

        [Fact]
        public void AbsencesListTheDayByLstaWithNoteAndStatusPopups()
        {
            using var app = new AppSession();
            var screen = app.Do("tap menu", "tap Abwesenheit");
            // Absences are grouped under their LSTA number and name. The note follows a slash, and
            // a row without a note ends at the name.
            InOrder(screen, "=== ≡ Abwesenheiten ===", "- 20 Urlaub", "- 07:00 - 16:00 | Becker Lisa / Sommerurlaub\n",
                "- 21 Krank", "- 07:00 - 16:00 | Wolf Paul\n");
            Assert.DoesNotContain("Muster Max", screen);

            // The first absence row has both glyphs, so those are the ones tapped.
            InOrder(app.Do("tap " + Status), "=== popup ===", "Status Becker Lisa", "Genehmigt");
            InOrder(app.Do("back", "tap " + Note), "=== popup ===", "Notiz Becker Lisa", "Sommerurlaub");
            screen = app.Do("back");
            // Tapping an absence row leaves the screen unchanged.
            Assert.Equal(screen, app.Do("tap Wolf Paul"));

            // No absences lie in the following week.
            Assert.Contains("Keine Abwesenheit in diesem Zeitfenster.", app.Do($"type calendar {Day(NextMonday)}"));
            Assert.Contains("Becker Lisa", app.Do("tap Heute", "tap Aktualisieren"));
        }

        [Fact]
        public void GroupsFollowTheirKeyNotTheIncomingOrderAndSitesAreOnePerProject()
        {
            using var app = new AppSession();
            // The notes come last from the server but head the list; LSTA 5 comes before 20 (numbers, not text).
            InOrder(app.Do("tap menu", "tap Personal"), "- Notizen", "Muster Max / Fahrzeug", "- Arbeitszeiten", "07:00 - 12:00 | Muster Max",
                "07:00 - 15:30 | Schmidt Anna", "13:00 - 16:00 | Muster Max", "- 5 Schulung", "- 20 Urlaub", "- 21 Krank");
            // Seven sample entries of "Neubau Schule Nord" on the day give one row.
            Assert.Equal(2, app.Do("tap menu", "tap Baustellen").Split("Neubau Schule Nord").Length);
            // Absence groups follow the same numeric key order.
            InOrder(app.Do("tap menu", "tap Abwesenheit"), "- 20 Urlaub", "Becker Lisa", "- 21 Krank", "Wolf Paul");
        }

        [Fact]
        public void TheFilterDropsHeadersWithoutMatchesAndClearingItRestoresThem()
        {
            using var app = new AppSession();
            // A search for 2 keeps only the 20 and 21 groups, and headings whose rows all drop out
            // are removed.
            var screen = app.Do("tap menu", "tap Personal", "type searchBar 2");
            InOrder(screen, "- 20 Urlaub", "Becker Lisa", "- 21 Krank", "Wolf Paul");
            Assert.DoesNotContain("- Notizen", screen);
            Assert.DoesNotContain("- Arbeitszeiten", screen);
            Assert.DoesNotContain("- 5 Schulung", screen);
            // A search without matches shows the empty text, and clearing it restores every
            // heading.
            Assert.Contains("Kein Personal gefunden", app.Do("type searchBar zzz"));
            Assert.Contains("- 5 Schulung", app.Do("type searchBar"));

            // The same rule holds for sites: the notes heading disappears while only the project
            // matches.
            screen = app.Do("tap menu", "tap Baustellen", "type searchBar 4712");
            Assert.Contains("- Baustellen", screen);
            Assert.DoesNotContain("- Notizen", screen);
            Assert.Contains("- Notizen", app.Do("type searchBar"));
        }

        [Fact]
        public void ADateWithATimePartListsThatDayAlsoOnRefresh()
        {
            using var app = new AppSession();
            // A time after the date is accepted, and the refresh keeps that whole day.
            var at = $"type calendar {Day(NextMonday)} 14:30";
            Assert.Contains("- 09:00 - 10:00 | Muster Max", app.Do("tap menu", "tap Personal", at, "tap Aktualisieren"));
            Assert.Contains("- 4712 - Baubesprechung Rathaus", app.Do("tap menu", "tap Baustellen", at, "tap Aktualisieren"));
            // The absence check moves to next week first and then back to today with a morning
            // time, so the refresh has to show today again.
            Assert.Contains("Becker Lisa", app.Do("tap menu", "tap Abwesenheit", $"type calendar {Day(NextMonday)}", $"type calendar {Day(Today)} 08:15", "tap Aktualisieren"));
        }
    }
}
