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
        /// Starts false on every page creation and is never read back from Preferences, so the
        /// first tap always stores "Yes".
        /// </summary>
        public bool vibOn = false;
        public Main2Page()
        {
            InitializeComponent();
        }
        private void Button_Clicked(object sender, EventArgs e)
        {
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
            // Shown whatever was picked, including Cancel.
            DisplayAlert("Alert", "You have been alerted", "OK");
        }
    }
}
