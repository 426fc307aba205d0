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
            // The caller must set BindingContext to a DrivingItem before saving, or this cast
            // throws.
            var driving = (DrivingItem)BindingContext;
            App.Drivings[0] = driving;
            await App.DepartureManager.SaveDrivingAsync(App.Drivings[0]);
            // Leaves the page only after the save has completed.
            await Navigation.PopAsync();
        }
    }
}
