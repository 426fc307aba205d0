/*
 * Covers the login settings page and the tour of user fritz with number 4711, from preparing and
 * reporting through resets, comment and user data. Tour reads the webservice's saved driving
 * record, and SavedTour rewrites it before Start so the app loads a chosen progress. A time equal
 * to the unset value counts as missing. Steps tapped in the app are checked on screen by status
 * text and in the saved record by polling with WaitUntil, since the record may change only after
 * the tap returns. Failure cases pass a REST URL field by ref to WhileDown and expect the matching
 * alert and unchanged saved data.
 */
using Xamarin.Essentials;
using Xunit;

namespace BRARERIX.Tests
{
    /// <summary>Jobs 2 and 4 to 8: login settings, tour steps, report, reset, comment, user data.</summary>
    public class TourTests : PhoneTest
    {
        /// <summary>
        /// Marks a tour time as not set; SavedTour writes it and the assertions compare against it.
        /// </summary>
        static readonly DateTime unset = new DateTime(1753, 1, 1);

        /// <summary>
        /// Single throws unless exactly one saved driving has tour 4711, so every test that reads
        /// Tour relies on that record.
        /// </summary>
        static TourService.Driving Tour => Saved.Drivings.Single(d => d.Tour == "4711");

        /// <summary>Sets fritz's tour in the webservice as earlier starts left it.</summary>
        static void SavedTour(bool prepared, bool started, bool ended, int state = TourStateTypes.TourStatePending)
        {
            // Fixed hours of today, 6, 7 and 9, keep the times in the order prepare, departure,
            // end; state defaults to pending.
            Tour.PrepareTime = prepared ? DateTime.Today.AddHours(6) : unset;
            Tour.DepartureTime = started ? DateTime.Today.AddHours(7) : unset;
            Tour.EndTime = ended ? DateTime.Today.AddHours(9) : unset;
            Tour.State = state;
        }

        [Fact]
        public void LoginPage_StoresValuesAndSplashLogsIn()
        {
            Start();
            Tap("[Menü] Login");
            // Four fields are typed; the colour code typed as 7 is expected below to be stored as
            // 1.
            Type("fritz", "geheim1", "Nord", "7");
            Tap("Speichern");
            Assert.IsType<SplashPage>(CurrentPage);
            // Saving goes back to the splash page, writes user and mandant to Preferences, and
            // keeps the password only in SecureStorage.
            Assert.Equal(("fritz", "geheim1", "Nord", "1"),
                (Preferences.Get("User", ""), SecureStorage.GetAsync("Pass").Result, Preferences.Get("Mandant", ""), Preferences.Get("Colorcode", "")));
            Assert.False(Preferences.ContainsKey("Pass"));
            // The longer limit of seven seconds leaves time for the splash page to log in after
            // the save.
            WaitFor("verbunden", seconds: 7, whole: true);
            WaitFor("[Knopf] Weiter");
        }

        [Fact]
        public void LoginPage_EmptyFieldStoresNothingAndStays()
        {
            Start();
            Tap("[Menü] Login");
            // With the password left empty, saving is refused: the page stays open and no user is
            // stored.
            Type("fritz", "", "Nord");
            Tap("Speichern");
            Assert.IsType<LoginPage>(CurrentPage);
            Assert.Equal("", Preferences.Get("User", ""));
        }

        [Fact]
        public void TourSteps_ShowNextButtonAndAreSaved()
        {
            StartTour();
            WaitFor("Tour: 4711");
            WaitFor("ohne Angabe", whole: true);
            // Before any step, both time fields show --:--, so exactly two such lines are counted.
            Assert.Equal(2, ScreenText.Split('\n').Count(l => l.Trim() == "--:--"));

            Tap("[Knopf] Bereit");
            WaitFor("Bereitgestellt", whole: true);
            WaitUntil(() => Tour.PrepareTime != unset);

            Tap("[Knopf] Start");
            WaitFor("Fahren", whole: true);
            WaitUntil(() => Tour.DepartureTime != unset);
            // The screen must show the departure time the record received, formatted as HH:mm.
            WaitFor(Tour.DepartureTime.ToString("HH:mm"), whole: true);

            Tap("[Knopf] Ende");
            WaitFor("Beendet", whole: true);
            WaitUntil(() => Tour.EndTime != unset);

            Tap("[Knopf] Rückmeldung");
            // Answer returns the alert's text. Ja leads to state Ok and leaves a single button,
            // Fertig.
            Assert.Equal("War die Auslieferung ohne Vorkommnisse?", Answer("Ja"));
            Answer("Ok");
            WaitFor("Gemeldet", whole: true);
            WaitFor("[Knopf] Fertig");
            WaitUntil(() => Tour.State == TourStateTypes.TourStateOk);
            Assert.Single(ScreenText.Split('\n'), l => l.Contains("[Knopf]"));
        }

        [Fact]
        public void TourStep_FailedSaveIsShown()
        {
            StartTour();
            WhileDown(ref RestService.RestUrlDriving, () =>
            {
                Tap("[Knopf] Bereit");
                Assert.Equal("Die Tour konnte nicht gespeichert werden.", Answer("Ok"));
            });
            // After the failed save, the record still has the unset preparation time.
            Assert.Equal(unset, Tour.PrepareTime);
        }

        [Fact]
        public void TourRequestFails_ShowsUnbekanntAndMenuRefuses()
        {
            StoreLogin("fritz", "geheim1", "Nord");
            Start();
            WhileDown(ref RestService.RestUrlDriving, () =>
            {
                Tap("Weiter");
                WaitFor("unbekannt", whole: true);
            });
            // With no tour loaded, the reset menu answers with an alert and the page shows no
            // buttons.
            Tap("[Menü] Rücksetzen auf Bereit");
            Assert.Equal("Es ist keine Tour geladen", Answer("Zurück"));
            Assert.DoesNotContain("[Knopf]", ScreenText);
        }

        [Fact]
        public void UserWithoutTour_ShowsKeineAuslieferung()
        {
            // The login of anna is expected to find no tour, so the page shows keine Auslieferung
            // and no status.
            StoreLogin("anna", "anna2024", "Nord");
            Start();
            Tap("Weiter");
            WaitFor("Tour: keine Auslieferung");
            WaitFor("ohne Angabe", whole: true);
        }

        [Fact]
        public void ReportNein_StoresProblemsAndOpensComment()
        {
            SavedTour(true, true, true);
            StartTour();
            Tap("[Knopf] Rückmeldung");
            // Nein gives the record the error state and opens the comment page.
            Answer("Nein");
            Answer("Ok");
            WaitUntil(() => CurrentPage is DrivingCommentPage);
            WaitUntil(() => Tour.State == TourStateTypes.TourStateError);
        }

        [Theory]
        [InlineData(true, true, true, TourStateTypes.TourStateOk, "Rücksetzen auf Fahren", "schon gemeldet")]
        [InlineData(true, true, true, TourStateTypes.TourStatePending, "Rücksetzen auf Bereit", "schon beendet")]
        [InlineData(true, false, false, TourStateTypes.TourStatePending, "Rücksetzen auf Bereit", "noch nicht begonnen")]
        [InlineData(true, true, false, TourStateTypes.TourStatePending, "Rücksetzen auf Fahren", "noch nicht beendet")]
        public void Reset_RefusedWhereTheRulesSaySo(bool prepared, bool started, bool ended, int state, string menu, string why)
        {
            SavedTour(prepared, started, ended, state);
            StartTour();
            Tap("[Menü] " + menu);
            Assert.Contains(why, Answer("Zurück"));
        }

        [Theory]
        [InlineData(false, "Rücksetzen auf Bereit", "Bereitgestellt")]
        [InlineData(true, "Rücksetzen auf Fahren", "Fahren")]
        public void Reset_JaClearsTheTimeAndSavesIt(bool ended, string menu, string status)
        {
            // Resetting an unended tour to Bereit clears the departure time, and resetting an
            // ended tour to Fahren clears the end time. The preparation time stays set in both
            // cases.
            SavedTour(true, true, ended);
            StartTour();
            Tap("[Menü] " + menu);
            Answer("Ja");
            Answer("Ok");
            WaitFor(status, whole: true);
            WaitUntil(() => ended ? Tour.EndTime == unset : Tour.DepartureTime == unset);
            Assert.NotEqual(unset, Tour.PrepareTime);
        }

        [Fact]
        public void Comment_IsSavedWithTheTour()
        {
            StartTour();
            Tap("[Menü] Bemerkung");
            Type("Rampe gesperrt");
            Tap("Speichern");
            WaitUntil(() => CurrentPage is DrivingPage);
            // The comment reaches the saved record once the app is back on the driving page.
            WaitUntil(() => Tour.Comment == "Rampe gesperrt");
        }

        [Fact]
        public void Comment_FailedSaveIsShownAndPageStays()
        {
            StartTour();
            Tap("[Menü] Bemerkung");
            Type("Rampe gesperrt");
            WhileDown(ref RestService.RestUrlDriving, () =>
            {
                Tap("Speichern");
                Assert.Equal("Die Bemerkung konnte nicht gespeichert werden.", Answer("Ok"));
            });
            // After the failed save, the comment page stays open.
            Assert.IsType<DrivingCommentPage>(CurrentPage);
        }

        [Fact]
        public void UserData_InvalidInputTurnsSpeichernOff()
        {
            StartTour();
            Tap("[Menü] Benutzer");
            WaitFor("[Knopf] Speichern");
            Type("a-b");
            // Invalid input marks the field red and turns Speichern off. The password abc 123
            // shows masked as seven asterisks.
            WaitFor("[Eingabe] a-b  (rot)");
            WaitFor("[Knopf] Speichern (aus)");
            Type("Fritz", "abc 123");
            WaitFor("[Eingabe] *******  (rot)");
            WaitFor("[Knopf] Speichern (aus)");
        }

        [Fact]
        public void UserData_SaveSendsUserAndNextLoginTakesNewPassword()
        {
            StartTour();
            Tap("[Menü] Benutzer");
            Type("Fritz Fuhrmann", "neu123");
            Tap("[Knopf] Speichern");
            WaitUntil(() => CurrentPage is DrivingPage);
            var user = Saved.Users.Single(u => u.Username == "fritz");
            Assert.Equal(("Fritz Fuhrmann", "neu123"), (user.Name, user.Password));
            // The new password replaces the stored one in SecureStorage, so the next Start logs in
            // with it and shows the new name.
            Assert.Equal("neu123", SecureStorage.GetAsync("Pass").Result);
            Assert.False(Preferences.ContainsKey("Pass"));

            Start();
            WaitFor("fritz  Fritz Fuhrmann  Ebene 2", whole: true);
        }

        [Fact]
        public void UserData_FailedSaveIsShownAndPageStays()
        {
            StartTour();
            Tap("[Menü] Benutzer");
            Type("Fritz Fuhrmann", "neu123");
            WhileDown(ref RestService.RestUrlUser, () =>
            {
                Tap("[Knopf] Speichern");
                Assert.Equal("Die Benutzerdaten konnten nicht gespeichert werden.", Answer("Ok"));
            });
            Assert.IsType<UserItemPage>(CurrentPage);
            // After the failure, the saved name is still the old one.
            Assert.Equal("Fritz Fahrer", Saved.Users.Single(u => u.Username == "fritz").Name);
        }
    }
}
