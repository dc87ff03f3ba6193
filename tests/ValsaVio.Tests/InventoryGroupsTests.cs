/*
 * Drives the inventory and groups pages through AppSession, whose Do applies tap and type commands
 * in order and returns the rendered screen as text. The sample entries repeat on every day of the
 * current Monday-based week, so the tests choose dates inside that week and build the expected
 * lines with Day. Each test opens its own session and disposes it at the end. The DEMO2 domain
 * serves as the data version without a groups entry or a booking period.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace ValsaVio.Tests
{
    public class InventoryGroupsTests
    {
        private static readonly DateTime Today = DateTime.Today;

        /// <summary>
        /// Steps back to this week's Monday. DayOfWeek counts Sunday as 0, so adding 6 modulo 7
        /// gives the days since Monday: a Wednesday (3) subtracts 2 days, and a Sunday (0)
        /// subtracts 6.
        /// </summary>
        private static readonly DateTime Monday = Today.AddDays(-(((int)Today.DayOfWeek + 6) % 7));

        /// <summary>Another day of the sample week (the sample fills every day of it).</summary>
        private static readonly DateTime OtherDay = Today == Monday ? Today.AddDays(1) : Today.AddDays(-1);

        /// <summary>
        /// The dots are literal in a custom format and the parts are numeric, so the text matches
        /// the screen lines and the calendar command under any culture.
        /// </summary>
        private static string Day(DateTime date) => date.ToString("dd.MM.yyyy");

        /// <summary>
        /// The text is escaped so characters such as | or ( match literally, and the result counts
        /// separate, non-overlapping occurrences.
        /// </summary>
        private static int Count(string screen, string text) => Regex.Matches(screen, Regex.Escape(text)).Count;

        /// <summary>The icon-only toolbar item (the mode button), tapped by what the screen shows for it.</summary>
        private static string TapModeButton(string screen) =>
            "tap " + Regex.Match(screen, @"\[(?!Aktualisieren\]|Heute\])([^\]]+)\] \(toolbar\)").Groups[1].Value;

        [Fact]
        public void InventoryShowsColouredEntriesSuggestionsAndFollowsTheCalendarControls()
        {
            using var app = new AppSession();
            // Each entry prints as date, time range, item and the colour in parentheses, and both
            // sample items are present today.
            var screen = app.Do("tap menu", "tap Inventar");
            Assert.Contains($"* {Day(Today)} 07:00-16:00 BM-01 Bagger CAT 308 (#FF008000)", screen);
            Assert.Contains($"* {Day(Today)} 08:00-17:00 KR-02 Kran Liebherr 42K (#FFFF0000)", screen);

            // Opening the search bar hides the calendar and lists each item once as a suggestion,
            // even though its entries repeat through the week.
            screen = app.Do("tap searchBar");
            Assert.DoesNotContain("calendar (", screen);
            Assert.Equal(1, Count(screen, "- KR-02 Kran Liebherr 42K | Marktplatz 5, 80331 München"));
            Assert.Equal(1, Count(screen, "- BM-01 Bagger CAT 308"));

            // Tapping a suggestion keeps only that item, and typing a date brings the calendar
            // back in day mode on that date.
            screen = app.Do("tap KR-02", $"type calendar {Day(OtherDay)}");
            Assert.Contains($"calendar (Day, {Day(OtherDay)})", screen);
            Assert.Contains($"* {Day(OtherDay)} 08:00-17:00 KR-02", screen);
            Assert.DoesNotContain("BM-01", screen);

            // Heute returns to today and Aktualisieren reloads, while the KR-02 filter from the
            // suggestion still holds.
            screen = app.Do("tap Heute", "tap Aktualisieren");
            Assert.Contains($"calendar (Day, {Day(Today)})", screen);
            Assert.Contains($"* {Day(Today)} 08:00-17:00 KR-02", screen);

            // The mode button is found by its label on the screen, and the sheet it opens offers 3
            // Tage, which switches to the multi-day view on the same date.
            Assert.Contains("3 Tage", app.Do(TapModeButton(screen)));
            Assert.Contains($"calendar (MultiDay, {Day(Today)})", app.Do("tap 3 Tage"));
        }

        [Fact]
        public void InventoryDetailsShowTheBookingWithStatusAndItsPeriod()
        {
            // The details page is reached with one tap and no menu step, and its header begins
            // with the back and menu marks.
            using var app = new AppSession(calendar: false);
            var screen = app.Do("tap BM-01");
            Assert.Contains("=== < ≡ ", screen);
            // The booking period runs from this week's Monday to the day four days later.
            foreach (var text in new[]
            {
                "4711 - Neubau Schule Nord", "BM-01 Bagger CAT 308", "Schulstraße 1, 80331 München", "07:00 - 16:00",
                $"{Monday:dd.MM.yyyy} - {Monday.AddDays(4):dd.MM.yyyy}", "Anzahl", "1.000",
                "(#FF008000) Einsatzbereit", "Abgeschlossen", "checkbox: [x]", "Vollgetankt übergeben",
            })
            {
                Assert.Contains(text, screen);
            }
            // Going back returns to the inventory list.
            Assert.Contains("=== ≡ Inventar ===", app.Do("back"));
        }

        [Fact]
        public void GroupsShowGroupsAndGroupNotesWithOneSuggestionPerTitle()
        {
            using var app = new AppSession();
            // Group entries print like inventory ones, and the group note line has no colour part.
            var screen = app.Do("tap menu", "tap Gruppen");
            Assert.Contains($"* {Day(Today)} 06:30-07:00 Notiz", screen);
            Assert.Contains($"* {Day(Today)} 07:00-16:00 Kolonne A (#B04090FF)", screen);

            screen = app.Do("tap searchBar");
            // The two suggestions must sit on adjacent lines in this order, each once, and \r?
            // lets the check pass with either line ending.
            Assert.Matches(@"\n- Notiz\r?\n- Kolonne A\r?\n", screen);

            // Selecting the group hides the note, because the note has a different title.
            screen = app.Do("tap Kolonne A", $"type calendar {Day(OtherDay)}");
            Assert.Contains($"* {Day(OtherDay)} 07:00-16:00 Kolonne A", screen);
            Assert.DoesNotContain("Notiz", screen);

            screen = app.Do("tap Heute", "tap Aktualisieren");
            Assert.Contains($"calendar (Day, {Day(Today)})", screen);
            Assert.Contains($"* {Day(Today)} 07:00-16:00 Kolonne A", screen);
        }

        [Fact]
        public void GroupDetailsListWhatSharesTheGroupAndDayInTheTabletPopup()
        {
            using var app = new AppSession(tablet: true);
            // On a tablet the groups page is reached without the menu, and the details open as a
            // popup.
            var screen = app.Do("tap Gruppen", "tap Kolonne A");
            // Only the text after the popup marker is checked, so list lines above it are not
            // counted. A missing marker makes IndexOf return -1, and Substring then throws.
            var popup = screen.Substring(screen.IndexOf("=== popup ===", StringComparison.Ordinal));
            foreach (var text in new[]
            {
                "4711 - Neubau Schule Nord", "Schulstraße 1, 80331 München", "Treffpunkt am Bauwagen",
                "Schmidt Anna", "BM-01 Bagger CAT 308", "SUB-7 Elektro Huber GmbH", "Betonage Decke EG",
            })
            {
                // Each related record of the same group and day appears exactly once.
                Assert.Equal(1, Count(popup, text));
            }
            // KR-02 does not share this group and day, so it stays out of the popup.
            Assert.DoesNotContain("KR-02", popup);
            Assert.DoesNotContain("=== popup ===", app.Do("tap Abbrechen"));
        }

        [Fact]
        public void AnOlderDataVersionHasNoGroupsEntryAndNoBookingPeriod()
        {
            // ST-03 details show the name and status but no period line starting with this Monday.
            using var app = new AppSession(calendar: false, domain: "DEMO2");
            var screen = app.Do("tap ST-03");
            Assert.Contains("Stapler Linde H25", screen);
            Assert.Contains("Einsatzbereit", screen);
            Assert.DoesNotContain($"{Monday:dd.MM.yyyy} - ", screen);

            screen = app.Do("back", "tap menu");
            // The menu keeps Inventar but has no Gruppen entry for this data version.
            Assert.Contains("- Inventar", screen);
            Assert.DoesNotContain("Gruppen", screen);
        }
    }
}
