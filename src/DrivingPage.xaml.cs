/*
 * Drives a tour page where the driver records a tour's steps and corrects its status, always
 * acting on the first loaded tour, App.Drivings[0]. The step buttons stamp times or a delivery
 * result on that tour, and the toolbar menu adds a comment, user settings and two status resets.
 * The tour's status follows from which timestamps differ from GetInitDate, which marks a time as
 * unset, together with its State. Every change goes through SaveValues, which persists the tour in
 * the background.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BRARERIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DrivingPage : ContentPage
    {

        public DrivingPage()
        {
            InitializeComponent();
#pragma warning disable CS4014


            // Fire-and-forget load; App.Drivings[0] is used by every handler below. Until it has
            // loaded, or when it failed, App.Drivings is null: the view model then shows no step
            // button, and the menu handlers refuse.
            App.DepartureManager.GetDrivingsAsync();
#pragma warning restore CS4014

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Cleared first because OnAppearing runs again whenever a pushed comment or user page
            // is popped, and adding without clearing would duplicate the items.
            ToolbarItems.Clear();
            foreach (var tool in GetToolBarItems())
            {
                ToolbarItems.Add(tool);
            }
        }

        IList<ToolbarItem> GetToolBarItems()
        {
            var items = new List<ToolbarItem>();
            // Has no text, icon or command; it only takes the Primary slot at priority 0.
            ToolbarItem EditOrder = new ToolbarItem
            {
                Priority = 0,
                Order = ToolbarItemOrder.Primary
            };

            items.Add(EditOrder);
            // Secondary items show in the overflow menu; each handler is an async void method
            // passed as the item's Action.
            items.Add(new ToolbarItem("Bemerkung", "settings.png", CaptureComment, ToolbarItemOrder.Secondary, 1));
            items.Add(new ToolbarItem("Benutzer", "settings.png", UserManagement, ToolbarItemOrder.Secondary, 1));
            items.Add(new ToolbarItem("Rücksetzen auf Bereit", "settings.png", ResetToPrepare, ToolbarItemOrder.Secondary, 1));
            items.Add(new ToolbarItem("Rücksetzen auf Fahren", "settings.png", ResetToDriving, ToolbarItemOrder.Secondary, 1));
            return items;
        }

        /// <summary>
        /// False, after telling the driver so, while no tour is loaded (App.Drivings is null).
        /// </summary>
        async Task<bool> TourLoaded()
        {
            if (App.Drivings != null)
                return true;
            await DisplayAlert("Abbruch", "Es ist keine Tour geladen", "Zurück");
            return false;
        }

        /// <summary>
        /// Allowed only while the tour is unreported (Pending), departed and not yet ended, i.e. in
        /// "Fahren"; clearing DepartureTime back to the init date returns it to "Bereit".
        /// </summary>
        async void ResetToPrepare()
        {
            if (!await TourLoaded())
                return;
            if (App.Drivings[0].State != TourStateTypes.TourStatePending)
            {
                await DisplayAlert("Abbruch", "Die Fahrt ist schon gemeldet, ein Zurücksetzen ist nicht mehr möglich", "Zurück");
                return;
            }
            // EndTime later than the init date means the tour was ended, e.g. any real end time
            // stamped by End_Clicked.
            if (App.Drivings[0].EndTime > App.Drivings[0].GetInitDate())
            {
                await DisplayAlert("Abbruch", "Die Fahrt ist schon beendet, ein Zurücksetzen auf Status \"Bereit\" ist nur möglich, wenn der Status \"Fahren\" gesetzt ist.", "Zurück");
                return;
            }
            if (App.Drivings[0].DepartureTime == App.Drivings[0].GetInitDate())
            {
                await DisplayAlert("Abbruch", "Die Fahrt ist noch nicht begonnen, ein Zurücksetzen auf Status \"Bereit\" ist nur möglich, wenn der Status \"Fahren\" gesetzt ist.", "Zurück");
                return;
            }
            bool AnswerYes = await DisplayAlert("Setzen", "Soll der Status auf \"Bereit\" zurückgesetzt werden?", "Ja", "Nein");
            if (AnswerYes)
            {
                // The result alert comes before the change, and SaveValues is not awaited, so this
                // handler finishes before the save does.
                await DisplayAlert("Ergebnis", "Status wurde auf \"Bereit\" verändert", "Ok");
                App.Drivings[0].DepartureTime = App.Drivings[0].GetInitDate();
                SaveValues();
            }
            else
            {
                await DisplayAlert("Ergebnis", "Status wurde nicht verändert", "Ok");
            }
        }

        async void UserManagement()
        {
            var detailPage = new UserItemPage();
            detailPage.BindingContext = App.User;

            await Navigation.PushAsync(detailPage);
        }

        /// <summary>
        /// Requires an unreported tour whose EndTime is set; only EndTime is cleared, so
        /// DepartureTime stays and the tour reads as "Fahren" again.
        /// </summary>
        async void ResetToDriving()
        {
            if (!await TourLoaded())
                return;
            if (App.Drivings[0].State != TourStateTypes.TourStatePending)
            {
                await DisplayAlert("Abbruch", "Die Fahrt ist schon gemeldet, ein Zurücksetzen ist nicht mehr möglich", "Zurück");
                return;
            }
            if (App.Drivings[0].EndTime == App.Drivings[0].GetInitDate())
            {
                await DisplayAlert("Abbruch", "Die Fahrt ist noch nicht beendet, ein Zurücksetzen auf Status \"Fahren\" ist nur möglich, wenn der Status \"Beendet\" gesetzt ist.", "Zurück");
                return;
            }
            bool AnswerYes = await DisplayAlert("Setzen", "Soll der Status auf \"Fahren\" zurückgesetzt werden?", "Ja", "Nein");
            if (AnswerYes)
            {
                await DisplayAlert("Ergebnis", "Status wurde auf \"Fahren\" verändert", "Ok");
                App.Drivings[0].EndTime = App.Drivings[0].GetInitDate();
                SaveValues();
            }
            else
            {
                await DisplayAlert("Ergebnis", "Status wurde nicht verändert", "Ok");
            }
        }

        /// <summary>
        /// Each step button stamps the device's local DateTime.Now on one timestamp of the tour and
        /// saves it.
        /// </summary>
        void Start_Clicked(object sender, EventArgs e)
        {
            App.Drivings[0].DepartureTime = DateTime.Now;
            SaveValues();
        }

        void Prepare_Clicked(object sender, EventArgs e)
        {
            App.Drivings[0].PrepareTime = DateTime.Now;
            SaveValues();
        }

        void End_Clicked(object sender, EventArgs e)
        {
            App.Drivings[0].EndTime = DateTime.Now;
            SaveValues();
        }

        /// <summary>
        /// Yes sets TourStateOk; No sets TourStateError and opens the comment page so the problem
        /// can be described. Either way State leaves Pending, after which both reset menus refuse.
        /// </summary>
        async void Message_Clicked(object sender, EventArgs e)
        {
            bool AnswerYes = await DisplayAlert("Setzen", "War die Auslieferung ohne Vorkommnisse?", "Ja", "Nein");
            if (AnswerYes)
            {
                await DisplayAlert("Ergebnis", "Auslieferung wurde als \"in Ordnung\" gemeldet", "Ok");
                App.Drivings[0].State = TourStateTypes.TourStateOk;
                SaveValues();
            }
            else
            {
                await DisplayAlert("Ergebnis", "Auslieferung wurde als \"mit Problemen\" gemeldet. Bitte rufen Sie entsprechend das Callcenter an, um die Probleme weiterzugeben", "Ok");
                App.Drivings[0].State = TourStateTypes.TourStateError;
                // CaptureComment is async void and returns at its first await, so the save below
                // runs without waiting for the comment page to be filled in.
                CaptureComment();
            }
            SaveValues();
        }
        /// <summary>
        /// async void, so callers cannot await it. The save runs in the background; a failed save
        /// is shown as an alert.
        /// </summary>
        async void SaveValues()
        {
            try
            {
                // Only the first tour is saved, matching every handler that edits App.Drivings[0].
                await App.DepartureManager.SaveDrivingAsync(App.Drivings[0]);
            }
            catch (Exception)
            {
                await DisplayAlert("Fehler", "Die Tour konnte nicht gespeichert werden.", "Ok");
            }
        }
        /// <summary>
        /// The comment page is bound to the same App.Drivings[0] object that SaveValues persists,
        /// so its edits change that tour directly.
        /// </summary>
        async void CaptureComment()
        {
            if (!await TourLoaded())
                return;
            var detailPage = new DrivingCommentPage();
            detailPage.BindingContext = App.Drivings[0];

            await Navigation.PushAsync(detailPage);

        }
    }
}
