/*
 * Edits a DepartureItem that must already be the page's BindingContext before any handler runs.
 * Saving sets DepartureTime and DriverContact from the item's own fields. It then hands the item,
 * with the isNewItem flag chosen at construction, to App.DepartureManager. Save and delete close
 * the page only after the manager call succeeds; on failure they show an alert and keep the page
 * open. Speak reads the route and tour aloud through App.Speech.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARERIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DepartureItemPage : ContentPage
    {
        /// <summary>
        /// Set once by the constructor, false by default, and passed unchanged to every save.
        /// </summary>
        bool isNewItem;
        public DepartureItemPage(bool isNew = false)
        {
            InitializeComponent();
            isNewItem = isNew;
        }
        List<ContactItem> GetJobsInfo()
        {
            return App.Contacts;
        }
        async void OnSaveActivated(object sender, EventArgs e)
        {
            var departureItem = (DepartureItem)BindingContext;
            // A departed item gets the current local time; otherwise the time is overwritten with
            // the fixed date 1900-01-01 00:00, so no earlier value survives the save.
            if (departureItem.Departed)
            {
                departureItem.DepartureTime = DateTime.Now;
            }
            else
            {
                departureItem.DepartureTime = new DateTime(1900, 1, 1, 0, 0, 0);
            }
            // With no selected job the contact becomes an empty string, not null.
            if  (departureItem.SelectedJob != null)
            {
                departureItem.DriverContact = departureItem.SelectedJob.ContactNo;
            } else
            {
                departureItem.DriverContact = "";
            }
            try
            {
                await App.DepartureManager.SaveDepartureAsync(departureItem, isNewItem);
            }
            catch (Exception)
            {
                // The page stays open, so the save can be tried again.
                await DisplayAlert("Fehler", "Die Abfahrt konnte nicht gespeichert werden.", "Ok");
                return;
            }
            // The page only closes after the save completes.
            await Navigation.PopAsync();
        }

        async void OnDeleteActivated(object sender, EventArgs e)
        {
            var departureItem = (DepartureItem)BindingContext;
            try
            {
                await App.DepartureManager.DeleteDepartureAsync(departureItem);
            }
            catch (Exception)
            {
                await DisplayAlert("Fehler", "Die Abfahrt konnte nicht gelöscht werden.", "Ok");
                return;
            }
            await Navigation.PopAsync();
        }
        void OnCancelActivated(object sender, EventArgs e)
        {
            // Not awaited, so the handler returns before the navigation finishes.
            Navigation.PopAsync();
        }
        void OnSpeakActivated(object sender, EventArgs e)
        {
            DepartureItem departureItem = (DepartureItem)BindingContext;
            // Route and Tour are joined by one space; for example, "R5" and "North" are spoken as
            // "R5 North".
            App.Speech.Speak(departureItem.Route + " " + departureItem.Tour);
        }
    }
}
