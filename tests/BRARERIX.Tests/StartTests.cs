/*
 * Drives the app through its start page with helpers from PhoneTest. Each test first sets up
 * stored preferences, secure storage, the webservice's saved users or the display, then calls
 * Start and checks the screen text or the current page. Some status words are contained in others,
 * such as "verbunden" in "nicht verbunden", and the waits for those pass whole: true.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace BRARERIX.Tests
{
    /// <summary>Jobs 1 and 3: start and connect, colour theme; the rules of the start page.</summary>
    public class StartTests : PhoneTest
    {
        [Fact]
        public void NothingStored_ShowsNichtVerbundenWithoutWeiter()
        {
            Start();
            Assert.IsType<SplashPage>(CurrentPage);
            WaitFor("nicht verbunden", whole: true);
            WaitFor("[Knopf] Verbinde...");
            Assert.DoesNotContain("Weiter", ScreenText);
        }

        [Theory]
        [InlineData("geheim1", false)]
        [InlineData("ge&he+im#1", false)]
        [InlineData("geheim1", true)]
        public void StoredLogin_ConnectsAndShowsUserAndWeiter(string password, bool earlierVersion)
        {
            // The webservice's user gets the same password as the stored login, so every row is
            // expected to connect, including the one with the characters & + and #.
            Saved.Users.Single(u => u.Username == "fritz").Password = password;
            // The third row repeats the plain password with earlierVersion set, so the same
            // connection and display must follow whichever way StoreLogin wrote the login.
            StoreLogin("fritz", password, "Nord", earlierVersion: earlierVersion);
            Start();
            WaitFor("verbunden", whole: true);
            WaitFor("fritz  Fritz Fahrer  Ebene 2", whole: true);
            WaitFor("[Knopf] Weiter");
            // The password is kept in SecureStorage only, also one that an earlier version stored.
            Assert.False(Preferences.ContainsKey("Pass"));
            Assert.Equal(password, SecureStorage.GetAsync("Pass").Result);
        }

        [Theory]
        [InlineData("fritz", "falsch", "Nord", "Token ist leer")]
        [InlineData("fritz", "geheim1", "Sued", "WebserviceFehler")]
        public void RefusedLogin_ShowsWhy(string user, string password, string mandant, string status)
        {
            // The two rows fail in different ways: a wrong password under Nord shows the
            // empty-token status, and a correct one under Sued shows the webservice error status.
            // Neither may offer Weiter or show the password.
            StoreLogin(user, password, mandant);
            Start();
            WaitFor(status, whole: true);
            Assert.DoesNotContain("Weiter", ScreenText);
            Assert.DoesNotContain(password, ScreenText);
        }

        [Fact]
        public void WebserviceDown_ShowsUnterbrochen()
        {
            StoreLogin("fritz", "geheim1", "Nord");
            // The login URL field is passed by ref with an action holding both the start and the
            // wait, so both run under whatever WhileDown does to that field; the expected status
            // is unterbrochen.
            WhileDown(ref RestService.RestUrlLogin, () =>
            {
                Start();
                WaitFor("unterbrochen", whole: true);
            });
        }

        [Theory]
        [InlineData("4", "#FFCCCCCC", "#FFAAAAAA")]
        [InlineData("9", "#FF3B3C4B", "#FF161718")]
        public void Colorcode_PicksThemeAtStart(string colorcode, string page, string bar)
        {
            // The colour code must be set before Start. Code 4 gives the light pair of page and
            // bar colours, and code 9 the dark pair.
            Preferences.Set("Colorcode", colorcode);
            var app = Start();
            Assert.Equal(page, OnUi(() => ((Color)app.Resources["Pageground"]).ToHex()));
            Assert.Equal(bar, OnUi(() => ((NavigationPage)app.MainPage).BarBackgroundColor.ToHex()));
        }

        [Theory]
        [InlineData(700, DisplayOrientation.Portrait, 10.0, true)]
        [InlineData(1000, DisplayOrientation.Landscape, 16.0, false)]
        [InlineData(1300, DisplayOrientation.Portrait, 18.0, true)]
        public void Screen_SetsFontSizesAndSplashImage(double height, DisplayOrientation orientation, double small, bool image)
        {
            // The display info is replaced before Start so the sizes are derived from it. A height
            // of 700 in portrait gives a small font of 10 with the splash image, 1000 in landscape
            // gives 16 without it, and 1300 in portrait gives 18 with it.
            DeviceDisplay.MainDisplayInfo = new DisplayInfo(height, orientation);
            var app = Start();
            // The resource must be boxed as an int; the int is promoted for the comparison with
            // the double, so 10 matches 10.0.
            WaitUntil(() => app.Resources["FontSizeSmall"] is int size && size == small);
            WaitFor("nicht verbunden", whole: true);
            Assert.Equal(image, ScreenText.Contains("[Bild] IconSplash.png"));
        }

        [Fact]
        public void NameAndPasswordRules()
        {
            // Names accept letters including ü, digits and spaces, but a hyphen fails. Passwords
            // accept letters and digits, but a space or ü fails.
            var name = new TextValidationBehavior();
            Assert.True(name.IsAlphaNumeric("Müller 2"));
            Assert.False(name.IsAlphaNumeric("a-b"));
            var password = new PasswordValidationBehavior();
            Assert.True(password.IsAlphaNumeric("abc123"));
            Assert.False(password.IsAlphaNumeric("abc 123"));
            Assert.False(password.IsAlphaNumeric("Müller"));
        }
    }
}
