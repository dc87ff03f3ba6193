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
        }
    }
}
