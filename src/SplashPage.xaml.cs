/*
 * The splash page starts a login and a user fetch when it is constructed. Each time it appears, it
 * rebuilds its toolbar with a login entry and a tour-information entry, and its start button opens
 * the driving page. SplashViewModel runs a one-second timer that refreshes the clock, version,
 * user line and connection status, retries login and user fetches at set intervals, and sets
 * shared font sizes once from the display height. It also derives start-button visibility and the
 * orientation flags. All connection and user state is read from members of App, which the timer
 * polls rather than being notified.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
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
            // Neither result is awaited here; the view model's timer issues these calls again
            // while App state still shows no usable login or no loaded user.
            App.DepartureManager.GetLoginAsync();
            App.DepartureManager.GetUserAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing runs every time the page comes back into view, so the list is cleared
            // first; otherwise each return would append another copy of the items.
            ToolbarItems.Clear();
            foreach (var button in GetToolBarItems())
            {
                ToolbarItems.Add(button);
            }
        }

        IList<ToolbarItem> GetToolBarItems()
        {
            List<ToolbarItem> list = new List<ToolbarItem>();
            // An entry with no text, icon or command, placed first in the primary area; the two
            // working entries below go to the secondary area.
            ToolbarItem TbI = new ToolbarItem()
            {
                Priority = 0,
                Order = ToolbarItemOrder.Primary
            };
            list.Add(TbI);
            list.Add(new ToolbarItem("Login", "settings.png", OpenSettingsView, ToolbarItemOrder.Secondary, 1));
            // Each selection pushes a fresh MainPage instance.
            list.Add(new ToolbarItem("Tourinformation", "settings.png", () => Navigation.PushAsync(new MainPage()), ToolbarItemOrder.Secondary, 1));
            return list;
        }

        private void OpenSettingsView()
        {
            Navigation.PushAsync(new LoginPage(), true);
        }

        /// <summary>
        /// Each click pushes a new DrivingPage, so repeated clicks stack several pages.
        /// </summary>
        void Start_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new DrivingPage());
        }
    }

    /// <summary>
    /// Polls App state once per second from a timer and exposes it as bindable properties; every
    /// setter raises PropertyChanged only when the new value differs from the stored one.
    /// </summary>
    class SplashViewModel : System.ComponentModel.INotifyPropertyChanged
    {

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        DateTime dateTime;

        string version = "";
        /// <summary>
        /// Shown only until the first tick replaces it with the text derived from
        /// App.ServiceTokenFailure.
        /// </summary>
        string status = "keine Verbindung";
        string userinfo = "";

        bool buttonStartVisible = false;
        bool buttonStartNotVisible = false;
        bool isLandscape;
        bool isPortrait;
        /// <summary>
        /// Display names for the integer App.ServiceTokenFailure. A value outside these six still
        /// casts without error, and ToString then gives the number itself, so 5 would show as "5 ".
        /// </summary>
        enum CONNECTSTATE
        {
            nicht_verbunden = 0,
            verbunden = 1,
            neue_Zugangsdaten = 2,
            unterbrochen = -1,
            WebserviceFehler = -2,
            Token_ist_leer = -3

        }

        public SplashViewModel()
        {
            // Updating DateTime Now
            DateTime = DateTime.Now;
            // Runs once per second and ticks counts them, so the modulo checks below are
            // intervals in seconds: 300 ticks is about five minutes.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                DateTime = DateTime.Now;
                // Reflection runs only while the version is still empty, which in practice means
                // the first tick.
                if (version == "")
                {
                    Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                }
                ticks = ticks + 1;
                // Once a user with a non-zero level and a non-empty name is present, the line
                // shows the service user, name and level. Otherwise it shows the service user,
                // tick count and display height: with ServiceUser X, tick 12 and height 1920 it
                // reads "X:::12:::1920".
                if (App.User.Level != 0 && App.User.Name != "")
                {
                    Userinfo = App.ServiceUser + "  " + App.User.Name + "  Ebene " + App.User.Level.ToString();

                }
                else
                {
                    Userinfo = App.ServiceUser + ":::"+ticks.ToString()+":::"+DeviceDisplay.MainDisplayInfo.Height.ToString();
                }
            // auf externen Token prüfen
            if (ticks % 300 == 0)
                {
                    // Every 300 ticks, about five minutes, login is retried unless the state is 1
                    // (verbunden) or a request is already running.
                    if (App.ServiceTokenFailure !=1)
                    {
                        if (!App.ConnectionActive)
                        {
                            App.DepartureManager.GetLoginAsync();
                        }
                    }
                }
                if (ticks % 5 == 0)
                {
                    // State 2 (neue_Zugangsdaten) gets a faster retry, every five ticks, still
                    // only when no request is running.
                    if (App.ServiceTokenFailure == 2)
                    {
                        if (!App.ConnectionActive)
                        {
                            App.DepartureManager.GetLoginAsync();
                        }
                    }
                }
                // Font sizes are chosen once from the display height in pixels. For example, a
                // height of 1000 falls in the middle band and gives 16, 20, 28 and 32.
                if (ticks==1)
                {
                    double height = DeviceDisplay.MainDisplayInfo.Height;
                    if (height < 800)
                    {
                        Application.Current.Resources["FontSizeSmall"] = 10;
                        Application.Current.Resources["FontSizeMedium"] = 12;
                        Application.Current.Resources["FontSizeLarge"] = 18;
                        Application.Current.Resources["FontSizeExtraLarge"] = 24;
                    }
                    else if (height < 1200)
                    {
                        Application.Current.Resources["FontSizeSmall"] = 16;
                        Application.Current.Resources["FontSizeMedium"] = 20;
                        Application.Current.Resources["FontSizeLarge"] = 28;
                        Application.Current.Resources["FontSizeExtraLarge"] = 32;

                    }
                    else if (height >= 1200)
                    {
                        Application.Current.Resources["FontSizeSmall"] = 18;
                        Application.Current.Resources["FontSizeMedium"] = 24;
                        Application.Current.Resources["FontSizeLarge"] = 32;
                        Application.Current.Resources["FontSizeExtraLarge"] = 40;
                    }

                }
                CONNECTSTATE c = (CONNECTSTATE)App.ServiceTokenFailure;

                string extra = "";
                if (App.ConnectionActive)
                {
                   extra = "...";
                }
                // Underscores become spaces, and "..." marks a running request. State 0 gives
                // "nicht verbunden " when idle and "nicht verbunden ..." when busy.
                Status = c.ToString().Replace("_", " ") + " " + extra;

                // Every five ticks, user data is fetched if a token exists, no request is running
                // and no username is loaded yet.
                if (ticks % 5 == 0)
                {
                    //  eigenen Token abfragen und Benutzerdaten abrufen
                    if (!App.ConnectionActive && App.ServiceToken != "" && (App.User.Username == "" || App.User.Username == null))
                    {
                        App.DepartureManager.GetUserAsync();
                    }
                }
                if (App.ServiceTokenFailure == 2)
                {
                    ButtonStartVisible = false;
                }

                // The start button shows only when the user level is non-zero and the token is
                // non-empty; this branch decides the value on every tick.
                if (App.User.Level != 0 && App.ServiceToken != "")
                {
                    ButtonStartVisible = true;
                }
                else
                {
                    ButtonStartVisible = false;
                }
                // The getter of ButtonStartNotVisible ignores its field and always returns the
                // inverse of buttonStartVisible. Setting it therefore only decides whether its
                // change event fires.
                ButtonStartNotVisible= !ButtonStartVisible;
                // nicht visible nach Eigenschaft setzen
                if (buttonStartNotVisible == buttonStartVisible)
                {
                    ButtonStartNotVisible = !ButtonStartVisible;
                }


                if (ticks==1)
                { 
                    isLandscape = false;
                }

                // Orientation is re-read each tick, and IsPortrait is always set to the inverse.
                IsLandscape = DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape;
                
                IsPortrait = !IsLandscape;

           

            // Returning true keeps Device.StartTimer calling this every second for as long as the
            // view model exists.
            return true;
        });
        }

       


        /// <summary>
        /// Because the clock is assigned every second, this property raises PropertyChanged on each
        /// tick.
        /// </summary>
        public DateTime DateTime
        {
            set
            {
                if (dateTime != value)
                {
                    dateTime = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("DateTime"));
                }
            }
            get
            {
                return dateTime;
            }
        }

        public string Version
        {
            set
            {
                if (version != value)
                {
                    version = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Version"));
                }
            }
            get
            {
                return version;
            }
        }

        public string Status
        {
            set
            {
                if (status != value)
                {
                    status = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Status"));
                }
            }
            get
            {
                return status;
            }
        }
        public string Userinfo
        {
            set
            {
                if (userinfo != value)
                {
                    userinfo = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Userinfo"));
                }
            }
            get
            {
                return userinfo;
            }
        }

        public bool ButtonStartVisible
        {
            set
            {
                if (buttonStartVisible != value)
                {
                    buttonStartVisible = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("ButtonStartVisible"));
                }
            }
            get
            {
                return buttonStartVisible;
            }
        }

        public bool ButtonStartNotVisible
        {
            set
            {
                if (buttonStartNotVisible != value)
                {
                    buttonStartNotVisible = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("ButtonStartNotVisible"));
                }
            }
            // Derived from the start-button flag rather than the field of this property, so it
            // always reads as the opposite of ButtonStartVisible.
            get
            {
                
                return !buttonStartVisible ;
            }
        }
        public bool IsLandscape
        {
            set
            {
                if (isLandscape != value)
                {
                    isLandscape = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsLandscape"));
                }
            }
            get
            {
                return isLandscape;
            }
        }
        public bool IsPortrait
        {
            set
            {
                if (isPortrait != value)
                {
                    isPortrait = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsPortrait"));
                }
            }
            get
            {
                return isPortrait;
            }
        }


        /// <summary>
        /// Tick counter, raised once per timer callback; ticks == 1 marks the first tick.
        /// </summary>
        int ticks = 0;

    
    }




}
