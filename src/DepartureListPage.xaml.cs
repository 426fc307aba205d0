/*
 * Shows the departures list and opens a detail page for the tapped departure. Each time the page
 * appears, the list is reloaded from App.DepartureManager and contacts are requested. Selecting a
 * row copies its fields into a new DepartureItem that carries App.Contacts as JobList, then pushes
 * it onto the navigation stack.
 */
using System;
using Xamarin.Forms;

namespace BRARERIX
{
    public partial class DepartureListPage : ContentPage
    {
        public DepartureListPage()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            listView.ItemsSource = await App.DepartureManager.GetDeparturesAsync();
            App.DepartureManager.GetContactsAsync();
        }

        void OnAddItemClicked(object sender, EventArgs e)
        {
            // Cargo los datos nuevamente para que me queden los datos nuevos
            RefreshData();
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            DepartureItem depItem = new DepartureItem
            {
                JobList = App.Contacts,
            };
            DepartureItem i = e.SelectedItem as DepartureItem;
            // SelectedItem is null when the selection is cleared, and the cast gives null when the
            // item is not a DepartureItem; in both cases no page opens.
            if (i == null)
                return;
            // Copying into a fresh object binds the detail page to a copy rather than to the
            // list's own item.
            depItem.Id = i.Id;
            depItem.Token = i.Token;
            depItem.DeliveryDay = i.DeliveryDay;
            depItem.Route = i.Route;
            depItem.Tour = i.Tour;
            depItem.Description = i.Description;
            depItem.DepartureTime = i.DepartureTime;
            depItem.Departed = i.Departed;
            DepartureItemPage detailPage = new DepartureItemPage(false)
            {
                BindingContext = depItem,
            };

            Navigation.PushAsync(detailPage);
        }

        async void RefreshData()
        {
            listView.ItemsSource = await App.DepartureManager.GetDeparturesAsync();
        }
    }
}
