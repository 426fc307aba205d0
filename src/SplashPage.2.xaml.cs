using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARERIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashPage : ContentPage
    {
        
        
        public SplashPage()
        {
            InitializeComponent();
            // Both calls start without being awaited, so the constructor returns before sign-in or
            // user lookup ends, and any exception they raise is not observed here.
            App.DepartureManager.GetLoginAsync();
            App.DepartureManager.GetUserAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clearing first keeps repeated appearances from stacking duplicate entries, and it
            // also drops the entry declared in the XAML.
            ToolbarItems.Clear();
            List<ToolbarItem> buttons = new List<ToolbarItem>();
            buttons = GetToolBarItems().ToList();
            foreach (var button in buttons)
            {
                ToolbarItems.Add(button);
            }
        }

        IList<ToolbarItem> GetToolBarItems()
        {
            List<ToolbarItem> list = new List<ToolbarItem>();
            // This entry has no text, icon or command.
            ToolbarItem TbI = new ToolbarItem()
            {
                Priority = 0,
                Order = ToolbarItemOrder.Primary
            };
            list.Add(TbI);
            // Secondary order places Login in the overflow menu, not on the bar.
            list.Add(new ToolbarItem("Login", "settings.png", OpenSettingsView, ToolbarItemOrder.Secondary, 1));
            return list;
        }

        private void OpenSettingsView()
        {
            Navigation.PushAsync(new LoginPage(), true);
        }

        void Start_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new DrivingPage());
        }
    }
}
