/*
 * Builds a page bound to a RootModel whose JobList is the shared App.Contacts list, so its XAML
 * bindings read that app-wide list.
 */
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRARERIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClockPage : ContentPage
    {
        public ClockPage()
        {
            InitializeComponent();

            BindingContext = new RootModel { JobList = GetJobsInfo() };
        }

        private List<ContactItem> GetJobsInfo()
        {
            return App.Contacts;
        }
    }
}
