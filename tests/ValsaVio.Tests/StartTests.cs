/*
 * Checks where the app opens: the login page with placeholder texts when no user is stored, and
 * the menu over the calendar when a session is kept.
 */
using System.IO;
using Xunit;

namespace ValsaVio.Tests
{
    public class StartTests
    {
        [Fact]
        public void WithoutAStoredUserTheAppStartsOnTheLoginPage()
        {
            using var app = new AppSession(signedIn: false);
            var screen = app.Screen;
            Assert.Contains("=== Anmelden ===", screen);
            // Empty fields print their placeholder in parentheses.
            Assert.Contains("entryLogin: (Nutzername)", screen);
            Assert.Contains("entryPassword: (Passwort)", screen);
        }

        [Fact]
        public void WithAStoredSessionTheAppStartsOnTheMenuAndTheCalendar()
        {
            using var app = new AppSession(catalog: false);
            var screen = app.Do("tap menu");
            Assert.Contains("- Einstellungen", screen);
            Assert.Contains("=== Ihr Kalender ===", screen);
            Assert.DoesNotContain("Anmelden", screen);

            // The stored password moves out of the preferences into the secure storage and still signs the requests.
            Assert.DoesNotContain("demo123", File.ReadAllText(Path.Combine(app.DataDir, "preferences.json")));
            // After a restart the calendar loads again from the stored session.
            Assert.Contains("4711 - Neubau Schule Nord", app.Restart());
        }
    }
}
