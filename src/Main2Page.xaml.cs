/*
 * A page whose button flips a vibration flag, saves it under the "Vib" preference as "Yes" or "No"
 * and shows an alert; a second handler shows a share-target action sheet and then an alert.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARERIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Main2Page : ContentPage
    {
        /// <summary>
        /// Starts from the stored "Vib" setting, so the first tap turns it the other way.
        /// </summary>
        public bool vibOn = Preferences.Get("Vib", "No") == "Yes";
        public Main2Page()
        {
            InitializeComponent();
        }
        private void Button_Clicked(object sender, EventArgs e)
        {
            // The in-memory flag flips first, so the preference written below always matches the
            // new value.
            vibOn = !vibOn;
            if (vibOn)
            {
                Preferences.Set("Vib", "Yes");
            }
            else
            {
                Preferences.Set("Vib", "No");
            }
            DisplayAlert("Alert", "You have been alerted", "OK");
        }
        async void OnActionSheetSimpleClicked(object sender, EventArgs e)
        {
            string action = await DisplayActionSheet("ActionSheet: Send to?", "Cancel", null, "Email", "Twitter", "Facebook");
            // Runs only after the action sheet closes, whichever choice is made.
            DisplayAlert("Alert", "You have been alerted", "OK");
        }
    }
}
