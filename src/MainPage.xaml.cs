/*
 * Start page of the app. It binds its XAML to itself so the three button captions come from its
 * own properties, and it asks the shared App.DepartureManager for contacts when built. Each time
 * it appears it rebuilds its toolbar. Each button handler calls the manager's login method, then
 * pushes its own page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BRARERIX
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Manager singleton for DepartureItems.
        /// </summary>
        public static DepartureItemManager DepartureManager { get; private set; }
        private void OpenSettingsView()
        {
            // Opens the login page with animation; the "Login" toolbar entry calls this.
            Navigation.PushAsync(new LoginPage(), true);
        }

        private void OpenSignUpView()
        {
            DisplayAlert("Toolbar Sample", "SignUp Clicked", "OK");
        }

        private void OpenSignInView()
        {
            DisplayAlert("Toolbar Sample", "SignIn Clicked", "OK");
        }

        IList<ToolbarItem> GetToolBarItems()
        {
            List<ToolbarItem> ToolBarItems = new List<ToolbarItem>();
            // Primary entry with no text, icon or command, placed first by priority 0.
            ToolbarItem editButton = new ToolbarItem
            {
                Priority = 0,
                Order = ToolbarItemOrder.Primary,
            };
            ToolBarItems.Add(editButton);
            // Secondary items go to the overflow menu; both entries share priority 1.
            ToolBarItems.Add(new ToolbarItem("Login", "settings.png", () => OpenSettingsView(), ToolbarItemOrder.Secondary, 1));
            ToolBarItems.Add(new ToolbarItem("Versuchsseite", "settings.png", () => Navigation.PushAsync(new Main2Page()), ToolbarItemOrder.Secondary, 1));


            return ToolBarItems;
        }

        public string TextButton1 { get; } = "Abfahrt";
        public string TextButton2 { get; } = "Fahrer";
        public string TextButton3 { get; } = "Uhrzeit";

        public MainPage()
        {
            InitializeComponent();

            // Self-binding lets the XAML read TextButton1 to TextButton3.
            BindingContext = this;

            App.DepartureManager.GetContactsAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Clearing first stops repeated appearances from appending duplicate toolbar entries.
            ToolbarItems.Clear();
            foreach (ToolbarItem t in GetToolBarItems())
            {
                ToolbarItems.Add(t);
            }

        }

        /// <summary>
        /// Pattern shared by all three handlers: a login call on the shared manager, then a push of
        /// this button's page.
        /// </summary>
        void X1_Clicked(object sender, EventArgs e)
        {
            App.DepartureManager.GetLoginAsync();
            Navigation.PushAsync(new DepartureListPage());
            
        }
        void X2_Clicked(object sender, EventArgs e)
        {
            App.DepartureManager.GetLoginAsync();
            Navigation.PushAsync(new ContactListPage());
            
        }
        void X3_Clicked(object sender, EventArgs e)
        {
            App.DepartureManager.GetLoginAsync();
            Navigation.PushAsync(new ClockPage());
            
        }
    }
}
