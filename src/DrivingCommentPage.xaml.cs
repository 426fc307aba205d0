/*
 * Saves the driving item bound to this page by storing it as the first entry of App.Drivings and
 * persisting it through the departure manager; the page closes only after the save succeeds.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARERIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DrivingCommentPage : ContentPage
    {
        public DrivingCommentPage()
        {
            InitializeComponent();
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            // The page must be opened with a DrivingItem as its BindingContext; any other value
            // makes this cast throw outside the try block.
            var driving = (DrivingItem)BindingContext;
            App.Drivings[0] = driving;
            try
            {
                await App.DepartureManager.SaveDrivingAsync(App.Drivings[0]);
            }
            catch (Exception)
            {
                // The page stays open, so the save can be tried again.
                await DisplayAlert("Fehler", "Die Bemerkung konnte nicht gespeichert werden.", "Ok");
                return;
            }
            // Reached only when the save did not throw.
            await Navigation.PopAsync();
        }
    }
}
