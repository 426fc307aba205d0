/*
 * Builds the app's shared startup state and first screen. It reads the saved user and client from
 * Preferences and the password from SecureStorage, then creates an empty user, an empty contact
 * list and a departure manager over a REST service. A stored colour code selects one of five
 * schemes, which is written into the application resources. A splash page inside a navigation page
 * is shown last, with bar colours taken from those resources. The static properties hold this
 * state for the whole process.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace BRARERIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        #region Properties
        /// <summary>
        /// Starts empty and is cleared again in the constructor, so each launch begins without a
        /// token.
        /// </summary>
        public static string ServiceToken { get; set; } = "";
        public static int ServiceTokenFailure { get; set; } = 0;
        public static bool ConnectionActive { get; set; } = false;
        public static string ServiceUser { get; set; } = "";
        public static string ServicePass { get; set; } = "";
        public static string ServiceMandant { get; set; } = "";
        public static string DriverContactNo { get; set; } = "";
        /// <summary>
        /// The private setter means only App assigns it, once in the constructor; it is null until
        /// then.
        /// </summary>
        public static DepartureItemManager DepartureManager { get; private set; }
        public static UserItem User { get; set; }
        /// <summary>
        /// Not assigned here, so it stays null until something sets it, unlike Contacts, which
        /// starts as an empty list.
        /// </summary>
        public static List<DrivingItem> Drivings { get; set; }
        public static List<ContactItem> Contacts { get; set; }
        /// <summary>
        /// Also not assigned here, so it is null by default.
        /// </summary>
        public static ITextToSpeech Speech { get; set; }
        #endregion

        #region Constructor
        public App()
        {
            // This runs first so that the XAML resources exist before the colour switch writes
            // into Current.Resources.
            InitializeComponent();
            Contacts = new List<ContactItem>();
            // When nothing is saved, the user name is the empty string; Mandant below follows the
            // same rule.
            ServiceUser = Preferences.Get("User", "");
            // The password is kept in SecureStorage; one that an earlier version stored in
            // Preferences is moved there. Task.Run keeps the waits from deadlocking where
            // SecureStorage would resume on this (the UI) thread.
            if (Preferences.ContainsKey("Pass"))
            {
                Task.Run(() => SecureStorage.SetAsync("Pass", Preferences.Get("Pass", ""))).Wait();
                Preferences.Remove("Pass");
            }
            // GetAsync yields null when no password is stored, and the ?? "" keeps ServicePass
            // non-null.
            ServicePass = Task.Run(() => SecureStorage.GetAsync("Pass")).Result ?? "";
            ServiceMandant = Preferences.Get("Mandant", "");
            ServiceToken = "";
            User = new UserItem();
            DepartureManager = new DepartureItemManager(new RestService());

            // With no saved setting, scheme "1" is used. A value other than "1" to "5" matches no
            // case and writes nothing, so the bar colours below then depend on keys that must
            // already be in the resources, since the indexer throws on an absent key.
            var ColorcodeSetting = Preferences.Get("Colorcode", "1");

            // Every case writes the same seven keys, so any scheme fully replaces the previous
            // colours.
            switch (ColorcodeSetting)
            {
                case "1":
                    Current.Resources["Pageground"] = Color.FromHex("#716e8e");
                    Current.Resources["Toolbarground"] = Color.FromHex("#30385F");
                    Current.Resources["Buttonground"] = Color.FromHex("#af5e9e");
                    Current.Resources["Borderground"] = Color.Black;
                    Current.Resources["Entryground"] = Color.FromHex("#b1b4db");
                    Current.Resources["Color1"] = Color.Black;
                    Current.Resources["Color2"] = Color.White;
                    break;
                case "2":
                    Current.Resources["Pageground"] = Color.FromHex("#56d2c2");
                    Current.Resources["Toolbarground"] = Color.FromHex("#006d60");
                    Current.Resources["Buttonground"] = Color.FromHex("#009481");
                    Current.Resources["Borderground"] = Color.FromHex("#17b297");
                    Current.Resources["Entryground"] = Color.FromHex("#7ddfd7");
                    Current.Resources["Color1"] = Color.Black;
                    Current.Resources["Color2"] = Color.Black;
                    break;
                case "3":
                    Current.Resources["Pageground"] = Color.FromHex("#3b3c4b");
                    Current.Resources["Toolbarground"] = Color.FromHex("#161718");
                    Current.Resources["Buttonground"] = Color.FromHex("#49aabf");
                    Current.Resources["Borderground"] = Color.FromHex("#2a6774");
                    Current.Resources["Entryground"] = Color.FromHex("#eacf2c");
                    Current.Resources["Color1"] = Color.Black;
                    Current.Resources["Color2"] = Color.White;
                    break;
                case "4":
                    Current.Resources["Pageground"] = Color.FromHex("#cccccc");
                    Current.Resources["Toolbarground"] = Color.FromHex("#aaaaaa");
                    Current.Resources["Buttonground"] = Color.FromHex("#d11141");
                    Current.Resources["Borderground"] = Color.FromHex("#d11141");
                    Current.Resources["Entryground"] = Color.FromHex("#0ca7c0");
                    Current.Resources["Color1"] = Color.Black;
                    Current.Resources["Color2"] = Color.Black;
                    break;
                case "5":
                    Current.Resources["Pageground"] = Color.FromHex("#cccccc");
                    Current.Resources["Toolbarground"] = Color.FromHex("#aaaaaa");
                    Current.Resources["Buttonground"] = Color.FromHex("#EE7B34");
                    Current.Resources["Borderground"] = Color.FromHex("#E43B22");
                    Current.Resources["Entryground"] = Color.FromHex("#0ca7c0");
                    Current.Resources["Color1"] = Color.Black;
                    Current.Resources["Color2"] = Color.Black;
                    break;
            }

            // This is set after the switch so that the bar background and text colours read the
            // scheme just chosen.
            MainPage = new NavigationPage(new SplashPage
            { })
            { 
                BarBackgroundColor = (Color)Current.Resources["Toolbarground"],
                BarTextColor = (Color)Current.Resources["Color2"]
            };
        }
        #endregion

        #region Override methods
        /// <summary>
        /// The lifecycle hooks do nothing, so the state is set up only in the constructor and is
        /// not reloaded when the app resumes.
        /// </summary>
        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
        #endregion
    }
}
