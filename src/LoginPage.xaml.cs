/*
 * Shows the saved user, password, Mandant and color code in the entry fields, and on confirm
 * writes the edited values back to Preferences, SecureStorage and the static App fields before
 * closing the page. Cancelling closes the page without storing anything.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARERIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();

            loginname.Text = Preferences.Get("User", "");
            // App.ServicePass holds the password from SecureStorage since the start.
            password.Text = App.ServicePass;
            mandant.Text = Preferences.Get("Mandant", "");
            colorcode.Text = Preferences.Get("Colorcode", "1");
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            var log = loginname.Text;
            var pass = password.Text;
            var mand = mandant.Text;
            var color = 0;
            int.TryParse(colorcode.Text, out color);
            // An entry that does not parse leaves color at 0, so it falls back to 1 like any value
            // outside 1 to 5; "7" also becomes 1.
            if (color < 1 || color > 5) color = 1;

            // If any of these three fields is empty, nothing is stored and the page stays open.
            if (log != "" && pass != "" && mand != "")
            {
                Preferences.Set("User", log);
                App.ServiceUser = log;
                await SecureStorage.SetAsync("Pass", pass);
                App.ServicePass = pass;
                Preferences.Set("Mandant", mand);
                App.ServiceMandant = mand;
                Preferences.Set("Colorcode", color.ToString());
                App.ServiceTokenFailure = 2;
                Navigation.PopAsync();
            }
        }

        private void Button_Clicked_1(object sender, EventArgs e)
        {
            // Closes the page; values typed here are discarded.
            Navigation.PopAsync();
        }
    }
}
