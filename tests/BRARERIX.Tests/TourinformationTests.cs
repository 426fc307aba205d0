/*
 * Exercises the Tourinformation area, opened from the start page once fritz is connected: the
 * departure list and its edit page, the driver list, the clock and the trial page.
 * OpenTourinformation and OpenDeparture chain the navigation each test needs. Departure looks up a
 * saved departure by id and returns null once it has been deleted. Saves and deletes are checked
 * in the saved data and in the list rows; failures run under WhileDown on the departure URL and
 * must leave both the page and the data unchanged.
 */
using Xamarin.Essentials;
using Xunit;

namespace BRARERIX.Tests
{
    /// <summary>Jobs 9 to 15: the Tourinformation menu, departures, drivers, clock and the trial page.</summary>
    public class TourinformationTests : PhoneTest
    {
        static TourService.Departure Departure(string id) => Saved.Departures.SingleOrDefault(d => d.Id == id);

        /// <summary>Starts with fritz's login stored and opens Tourinformation once connected.</summary>
        static void OpenTourinformation()
        {
            StoreLogin("fritz", "geheim1", "Nord");
            Start();
            WaitFor("verbunden", whole: true);
            Tap("[Menü] Tourinformation");
            // The menu is tapped only after the connection shows, and the helper returns once
            // MainPage is current.
            WaitUntil(() => CurrentPage is MainPage);
        }

        static void OpenDeparture(string row)
        {
            OpenTourinformation();
            Tap("[Knopf] Abfahrt");
            Tap(row);
            WaitUntil(() => CurrentPage is DepartureItemPage);
        }

        [Fact]
        public void Menu_OpensLoginAndSpeichernReturns()
        {
            OpenTourinformation();
            var screen = ScreenText;
            Assert.Contains("[Knopf] Abfahrt", screen);
            Assert.Contains("[Knopf] Fahrer", screen);
            Assert.Contains("[Knopf] Uhrzeit", screen);
            Tap("[Menü] Login");
            Tap("Speichern");
            WaitUntil(() => CurrentPage is MainPage);
        }

        [Fact]
        public void Departures_ListedAndPlusReloads()
        {
            OpenTourinformation();
            Tap("[Knopf] Abfahrt");
            // Rows read offen for departures not yet left, and Abfahrt with the time for those
            // that have left, as 4712 at 06:15.
            WaitFor("[Zeile] offen 4711");
            WaitFor("[Zeile]   Abfahrt 4712  06:15  ");
            // A departure added to the saved data appears only after the plus menu reloads the
            // list.
            Saved.Departures.Add(new TourService.Departure { Mandant = "Nord", Id = "4", Tour = "4730", DepartureTime = new DateTime(1900, 1, 1) });
            Tap("[Menü] +");
            WaitFor("[Zeile] offen 4730");
        }

        [Fact]
        public void DepartureEdit_DepartedWithDriverIsSavedAndListed()
        {
            OpenDeparture("offen 4711");
            // The switch reads aus before the tap. Turning it on and choosing the second driver
            // stores departed, driver contact K002 and the current time.
            Tap("[Schalter] aus");
            Tap("[Auswahl] Auswahl Fahrer", "2");
            Tap("[Knopf] Speichern");
            WaitUntil(() => CurrentPage is DepartureListPage);
            var saved = Departure("1");
            Assert.True(saved.Departed);
            Assert.Equal("K002", saved.DriverContact);
            // The stored time must be within a minute of now, and the list row shows it as HH:mm.
            Assert.True(DateTime.Now - saved.DepartureTime < TimeSpan.FromMinutes(1));
            WaitFor("[Zeile]   Abfahrt 4711  " + saved.DepartureTime.ToString("HH:mm"));
        }

        [Fact]
        public void DepartureEdit_FailedSaveIsShownAndPageStays()
        {
            OpenDeparture("offen 4711");
            Tap("[Schalter] aus");
            WhileDown(ref RestService.RestUrlDeparture, () =>
            {
                Tap("[Knopf] Speichern");
                Assert.Equal("Die Abfahrt konnte nicht gespeichert werden.", Answer("Ok"));
            });
            Assert.IsType<DepartureItemPage>(CurrentPage);
            Assert.False(Departure("1").Departed);
        }

        [Fact]
        public void DepartureEdit_NotDepartedWithoutDriverStoresNoTimeAndNoDriver()
        {
            OpenDeparture("Abfahrt 4712");
            // Turning 4712 off without a driver stores not departed, the same default time used
            // for the added departure and an empty driver contact. The row then reads offen again.
            Tap("[Schalter] an");
            Tap("[Knopf] Speichern");
            WaitUntil(() => CurrentPage is DepartureListPage);
            var saved = Departure("2");
            Assert.Equal((false, new DateTime(1900, 1, 1), ""), (saved.Departed, saved.DepartureTime, saved.DriverContact));
            WaitFor("[Zeile] offen 4712");
        }

        [Fact]
        public void DepartureDelete_RemovesItAndGoesBack()
        {
            OpenDeparture("offen 4720");
            Tap("[Knopf] Löschen");
            WaitUntil(() => CurrentPage is DepartureListPage);
            Assert.Null(Departure("3"));
            WaitUntil(() => !ScreenText.Contains("4720"));
        }

        [Fact]
        public void DepartureDelete_FailureIsShownAndPageStays()
        {
            OpenDeparture("offen 4720");
            WhileDown(ref RestService.RestUrlDeparture, () =>
            {
                Tap("[Knopf] Löschen");
                Assert.Equal("Die Abfahrt konnte nicht gelöscht werden.", Answer("Ok"));
            });
            Assert.IsType<DepartureItemPage>(CurrentPage);
            Assert.NotNull(Departure("3"));
        }

        [Fact]
        public void DepartureReadAloud_SpeaksRouteAndTour()
        {
            OpenDeparture("offen 4720");
            Tap("[Knopf] Vorlesen");
            // Reading aloud speaks one phrase: the route, then the tour number.
            Assert.Equal(new[] { "R2 4720" }, Spoken);
        }

        [Fact]
        public void Drivers_PickingOneStoresItsNumberAndGoesBack()
        {
            OpenTourinformation();
            // Tourinformation has loaded the contacts already; the list shows them from memory.
            WaitUntil(() => App.Contacts.Count == 3);
            Tap("[Knopf] Fahrer");
            Tap("[Zeile] Anna Abend");
            WaitUntil(() => CurrentPage is MainPage);
            // Picking Anna Abend stores her contact number K002 in App and returns to
            // Tourinformation.
            Assert.Equal("K002", App.DriverContactNo);
        }

        [Fact]
        public void Clock_Ticks()
        {
            OpenTourinformation();
            Tap("[Knopf] Uhrzeit");
            var time = WaitFor(":", whole: false).Trim();
            Assert.Matches(@"^\d\d:\d\d:\d\d$", time);
            // The first line containing a colon is taken as the time and must read as hh:mm:ss.
            // The test then waits, with a limit of 3, for that text to change.
            WaitUntil(() => !ScreenText.Contains(time), 3);
        }

        [Fact]
        public void TrialPage_ButtonStoresVibAndVersuchShowsSheetThenAlert()
        {
            OpenTourinformation();
            Tap("[Menü] Versuchsseite");
            // Button B shows an alert and stores Vib as Yes. Versuch shows an action sheet,
            // answered with Email, and then an alert.
            Tap("[Knopf] B");
            Answer("OK");
            Assert.Equal("Yes", Preferences.Get("Vib", ""));
            Tap("[Knopf] Versuch");
            Assert.Equal("ActionSheet: Send to?", Answer("Email"));
            Answer("OK");
        }
    }
}
