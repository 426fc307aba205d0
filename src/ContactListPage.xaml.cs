/*
 * Lists contacts fetched from App.DepartureManager and lets the user pick one, which stores its
 * contact number in App.DriverContactNo and pops back to the previous page.
 */
using System;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARERIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactListPage : ContentPage
    {
        public ContactListPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Reloads on every appearance so the list reflects changes made while the page was
            // hidden.
            listView.ItemsSource = await App.DepartureManager.GetContactsAsync();
        }

        void OnAddItemClicked(object sender, EventArgs e)
        {
            RefreshData();
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as ContactItem;
            // A null or non-ContactItem selection is ignored.
            if (item == null)
                return;
            App.DriverContactNo = item.ContactNo;
            Navigation.PopAsync();
        }

        async void RefreshData()
        {
            listView.ItemsSource = await App.DepartureManager.GetContactsAsync();
        }
    }
}
