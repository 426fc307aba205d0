using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARERIX
{
    /// <summary>
    /// Anwenderliche Stammdatenseite für den Aufruf vom PopUp-Menü.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserItemPage : ContentPage
    {
        /// <summary>
        /// Page-level BindingContext is not set here; Save_Clicked casts it to UserItem, so the
        /// caller must assign a UserItem before Save is clicked.
        /// </summary>
        public UserItemPage()
        {
            InitializeComponent();

            Save.SetBinding(Button.IsEnabledProperty, new Binding("IsValid"));
            nameBehavior.SetBinding(TextValidationBehavior.IsValidProperty, "IsTextValid");
            passwordBehavior.SetBinding(PasswordValidationBehavior.IsValidProperty, "IsPasswordValid");

            // Starts all flags true so Save is enabled before any TextChanged event has run the
            // behaviors.
            var vm = new UserViewModel();
            Save.BindingContext     = vm;
            nameBehavior.BindingContext = vm;
            passwordBehavior.BindingContext = vm;
            vm.IsValid              = true;
            vm.IsTextValid          = true;
            vm.IsPasswordValid      = true;
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            var user = (UserItem)BindingContext;
            App.User = user;

            // The password goes into SecureStorage under "Pass" before the server call, so it
            // stays on the device even if SaveUserAsync throws.
            App.ServicePass = App.User.Password;
            await SecureStorage.SetAsync("Pass", App.ServicePass);
 
            try
            {
                await App.DepartureManager.SaveUserAsync(App.User);
            }
            catch (Exception)
            {
                // The page stays open, so the save can be tried again.
                await DisplayAlert("Fehler", "Die Benutzerdaten konnten nicht gespeichert werden.", "Ok");
                return;
            }

            await Navigation.PopAsync();
        }
    }
}
