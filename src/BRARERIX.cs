/*
 * Defines Xamarin.Forms view models that push values to bound views through
 * INotifyPropertyChanged, plus a departure data item. Three of them poll on repeating timers
 * started in their constructors. The clock model refreshes the current time each second. The
 * driving model re-reads the first entry of App.Drivings each second and turns its timestamps and
 * state into status text, times and one visible action button. The third model flips a marker
 * every three seconds. Each setter raises PropertyChanged only when the stored value actually
 * changes, so re-assigning an equal value causes no view refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.IO.Compression;
using System.Net.Sockets;
using Newtonsoft.Json;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace BRARERIX
{
    /// <summary>
    /// Holds a job list and the selected job for binding; both setters compare by reference, so
    /// mutating the same list instance in place raises no change event.
    /// </summary>
    public class RootModel : INotifyPropertyChanged
    {
        private List<ContactItem> jobList;
        public List<ContactItem> JobList
        {
            get { return this.jobList; }
            set
            {
                if (this.jobList != value)
                {
                    this.jobList = value;
                    OnPropertyChanged(nameof(JobList));
                }
            }
        }
        private ContactItem selectedJob;
        public ContactItem SelectedJob
        {
            get { return this.selectedJob; }
            set
            {
                if (this.selectedJob != value) {
                    this.selectedJob = value;
                    OnPropertyChanged(nameof(SelectedJob));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the event into a local before the null check means the delegate invoked is the
        /// one that was checked, even if a subscriber detaches in between.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Exposes the current time as a bindable property that updates itself once per second for as
    /// long as the timer keeps running.
    /// </summary>
    class ClockViewModel : INotifyPropertyChanged
    {
        DateTime dateTime;
        public event PropertyChangedEventHandler PropertyChanged;
        public ClockViewModel()
        {
            // Assigned before the timer starts so a view bound right after construction sees a
            // real time instead of DateTime's default value.
            DateTime = DateTime.Now;
            // Returning true from the callback keeps Device.StartTimer repeating; returning false
            // would stop the ticking after one run.
            Device.StartTimer(TimeSpan.FromSeconds(1), () => {
                DateTime = DateTime.Now;

                return true;
            });
        }
        public DateTime DateTime
        {
            get
            {
                return dateTime;
            }
            set
            {
                if (dateTime != value)
                {
                    dateTime = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(DateTime)));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Drives a tour overview screen: every second it derives one of the DRIVINGSTATE values from
    /// App.Drivings[0] and App.User and updates the bound texts and button flags.
    /// </summary>
    class DrivingViewModel : INotifyPropertyChanged
    {
        DateTime dateTime;
        public event PropertyChangedEventHandler PropertyChanged;
        private int ticks = 0;

        // für Tourenübersicht
        enum DRIVINGSTATE { unbekannt=-1,ohne_Angabe,Bereitgestellt,Fahren,Beendet,Gemeldet };

        string drivertext = "";
        string tourtext = "";
        string starttext = "";
        string stoptext = "";
        string statustext = "";
        int currentstate = 0;

        bool showButtonPrepare  = false;
        bool showButtonStart = false;
        bool showButtonStop = false;
        bool showButtonMessage = false;
        bool showButtonClose = false;

        /// <summary>
        /// Used as the "not set" marker: each timestamp of the first driving is compared for
        /// equality against this date to decide whether that step has happened.
        /// </summary>
        DateTime cInitdate = new DateTime(1753, 1, 1);

        public DrivingViewModel()
        {
            // Runs every second with no stop condition; all state is recomputed from App.Drivings
            // on each tick rather than carried over between ticks.
            Device.StartTimer(TimeSpan.FromSeconds(1), () => {
                DateTime = DateTime.Now;
                ticks++;

                DRIVINGSTATE state = (DRIVINGSTATE)currentstate;
                // With no drivings loaded the state is unknown, which hides every button and
                // leaves the tour, driver and time texts unchanged.
                if (App.Drivings == null)
                {
                    state = DRIVINGSTATE.unbekannt;
                } 
                else
                {
                    // The branches walk the tour's steps in order: prepare, depart, end, then
                    // report. Example: PrepareTime set while DepartureTime and EndTime still equal
                    // the marker gives Bereitgestellt, so only the start button shows.
                    if (((App.Drivings[0].PrepareTime == cInitdate) && (App.Drivings[0].DepartureTime == cInitdate) && (App.Drivings[0].EndTime == cInitdate)))
                    {
                        state = DRIVINGSTATE.ohne_Angabe;
                    }
                    else if (((App.Drivings[0].PrepareTime != cInitdate) && (App.Drivings[0].DepartureTime == cInitdate)) && (App.Drivings[0].EndTime == cInitdate))
                    {
                        state = DRIVINGSTATE.Bereitgestellt;
                    } 
                    else if (((App.Drivings[0].PrepareTime != cInitdate) && (App.Drivings[0].DepartureTime != cInitdate)) && (App.Drivings[0].EndTime == cInitdate))
                    {
                        // Prepared and departed but not yet ended means the tour is running, so
                        // the next available action is the stop button.
                        state = DRIVINGSTATE.Fahren;
                    } 
                    else if (((App.Drivings[0].PrepareTime != cInitdate) && (App.Drivings[0].DepartureTime != cInitdate)) && ((App.Drivings[0].EndTime != cInitdate)) && ((App.Drivings[0].State == TourStateTypes.TourStatePending)))

                    {
                        // All three timestamps set while the state is still TourStatePending means
                        // the tour is finished but not yet reported, which enables the message
                        // button.
                        state = DRIVINGSTATE.Beendet;
                    } 
                    else if (((App.Drivings[0].PrepareTime != cInitdate) && (App.Drivings[0].DepartureTime != cInitdate)) && ((App.Drivings[0].EndTime != cInitdate)) && ((App.Drivings[0].State != TourStateTypes.TourStatePending)))
                    {
                        state = DRIVINGSTATE.Gemeldet;
                    }
                    else
                    {
                        // Reached for combinations that skip a step, such as a departure time
                        // without a prepare time; these show no button.
                        state = DRIVINGSTATE.unbekannt;
                    }
                }

                // Every flag is cleared first so that, after the switch, at most one button is
                // visible; because setters only fire on change, a flag that stays true across
                // ticks raises no events.
                ShowButtonStart = false;
                ShowButtonStop = false;
                ShowButtonPrepare = false;
                ShowButtonMessage = false;
                ShowButtonClose = false;
                // The enum name becomes the status text, with underscores turned into spaces, e.g.
                // ohne_Angabe shows as "ohne Angabe"; none of the names here contain "NoValue".
                StatusText = state.ToString().Replace("NoValue", "").Replace("_", " ");
                switch (state)
                {
                    case DRIVINGSTATE.ohne_Angabe:
                        ShowButtonPrepare = true;
                        break;
                    case DRIVINGSTATE.Bereitgestellt:
                        ShowButtonStart = true;
                        break;
                    case DRIVINGSTATE.Fahren:
                        ShowButtonStop = true;
                        break;
                    case DRIVINGSTATE.Beendet:
                        ShowButtonMessage = true;
                        break;
                    case DRIVINGSTATE.Gemeldet:
                        ShowButtonClose = true;
                        break;

                }

                // Texts are refreshed only for known states; in the unknown state they keep
                // whatever values the last known state produced.
                if (state != DRIVINGSTATE.unbekannt) {
                    TourText = "Tour: " + App.Drivings[0].Tour;
                    DriverText = App.User.Name ?? "";
                    // A departure time still equal to the marker shows as "--:--" instead of a
                    // date formatted as a time; otherwise only hours and minutes in 24-hour form
                    // are shown.
                    if (App.Drivings[0].DepartureTime == cInitdate)
                    {
                        StartText = "--:--";
                    } else
                    {
                        StartText = App.Drivings[0].DepartureTime.ToString("HH:mm") ?? "";
                    }
                    // The end time follows the same rule as the start time: the marker shows as
                    // "--:--", any other value as HH:mm.
                    if (App.Drivings[0].EndTime == cInitdate)
                    {
                        StopText = "--:--";
                    }
                    else
                    {
                        StopText = App.Drivings[0].EndTime.ToString("HH:mm") ?? "";
                    }
                   }
                return true;
            });
        }

        /// <summary>
        /// All bindable properties in this class follow one pattern: store the value and raise
        /// PropertyChanged with the property's own name only when the new value differs.
        /// </summary>
        public DateTime DateTime
        {
            get
            {
                return dateTime;
            }
            set
            {
                if (dateTime != value)
                {
                    dateTime = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(DateTime)));
                    }
                }
            }
        }
        public string DriverText
        {
            get
            {
                return drivertext;
            }
            set
            {
                if (drivertext != value)
                {
                    drivertext = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(DriverText)));
                    }
                }
            }
        }
        public string StatusText
        {
            get
            {
                return statustext;
            }
            set
            {
                if (statustext != value)
                {
                    statustext = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(StatusText)));
                    }
                }
            }
        }
        public string TourText
        {
            get
            {
                return tourtext;
            }
            set
            {
                if (tourtext != value)
                {
                    tourtext = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(TourText)));
                    }
                }
            }
        }
        public string StartText
        {
            get
            {
                return starttext;
            }
            set
            {
                if (starttext != value)
                {
                    starttext = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(StartText)));
                    }
                }
            }
        }
        public string StopText
        {
            get
            {
                return stoptext;
            }
            set
            {
                if (stoptext != value)
                {
                    stoptext = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(StopText)));
                    }
                }
            }
        }
        /// <summary>
        /// The five button flags are set only from the timer callback, which makes them mutually
        /// exclusive after each tick.
        /// </summary>
        public bool ShowButtonPrepare
        {
            get
            {
                return showButtonPrepare;
            }
            set
            {
                if (showButtonPrepare != value)
                {
                    showButtonPrepare = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(ShowButtonPrepare)));
                    }
                }
            }
        }
        public bool ShowButtonStart
        {
            get
            {
                return showButtonStart;
            }
            set
            {
                if (showButtonStart != value)
                {
                    showButtonStart = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(ShowButtonStart)));
                    }
                }
            }
        }
        public bool ShowButtonStop
        {
            get
            {
                return showButtonStop;
            }
            set
            {
                if (showButtonStop != value)
                {
                    showButtonStop = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(ShowButtonStop)));
                    }
                }
            }
        }
        public bool ShowButtonMessage
        {
            get
            {
                return showButtonMessage;
            }
            set
            {
                if (showButtonMessage != value)
                {
                    showButtonMessage = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(ShowButtonMessage)));
                    }
                }
            }
        }
        public bool ShowButtonClose
        {
            get
            {
                return showButtonClose;
            }
            set
            {
                if (showButtonClose != value)
                {
                    showButtonClose = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(ShowButtonClose)));
                    }
                }
            }
        }

    }
    /// <summary>
    /// Alternates DataExists between "A" and "B" every three seconds and shows Button1Visible only
    /// during the "B" phase, also refreshing DateTime on each tick.
    /// </summary>
    class Main2ViewModel : INotifyPropertyChanged
    {
        DateTime dateTime;
        public event PropertyChangedEventHandler PropertyChanged;
        string dataexists = "B";

        bool button1Visible = false;

        public Main2ViewModel()
        {
            DateTime = DateTime.Now;
            // Overrides the field's initial "B" with "C", so the first tick, three seconds later,
            // moves to "B" and makes the button visible.
            DataExists = "C";
            Device.StartTimer(TimeSpan.FromSeconds(3), () => {
                DateTime = DateTime.Now;
                // Any value other than "B", including the initial "C", switches to "B"; "B"
                // switches to "A".
                if (DataExists == "B")
                {
                    DataExists = "A";
                }
                else
                {
                    DataExists = "B";
                }
                // Visibility is read from the value just assigned, so it is true on "B" ticks and
                // false on "A" ticks.
                if(DataExists == "B")
                {
                    Button1Visible = true;
                } else
                {
                    Button1Visible = false;
                }

                return true;
            });
        }
        public string DataExists
        {
            get
            {
                return dataexists;
            }
            set
            {
                if (dataexists != value)
                {
                    dataexists = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(DataExists)));
                    }
                }
            }
        }
        public DateTime DateTime
        {
            get
            {
                return dateTime;
            }
            set
            {
                if (dateTime != value)
                {
                    dateTime = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(DateTime)));
                    }
                }
            }
        }
        public bool Button1Visible
        {
            get
            {
                return button1Visible;
            }
            set
            {
                if (button1Visible != value)
                {
                    button1Visible = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(Button1Visible)));
                    }
                }
            }
        }

    }
    /// <summary>
    /// Carries one departure's data; the plain auto-properties raise no change notification, so
    /// only JobList and SelectedJob update bound views when they are reassigned.
    /// </summary>
    public class DepartureItem : INotifyPropertyChanged
    {
        public string Id { get; set; }
        public string Token { get; set; }
        public DateTime DeliveryDay { get; set; }
        public string Route { get; set; }
        public string Tour { get; set; }
        public string Description { get; set; }
        public DateTime DepartureTime { get; set; }
        public bool Departed { get; set; }
        public string DriverContact { get; set; }
        /// <summary>
        /// Computed on each read from Departed, Tour and DepartureTime; since it raises no event of
        /// its own, a bound view sees a new value only when it reads the property again.
        /// </summary>
        public string Formatted
        {
            get
            {
                if (Departed)
                {
                    // Placeholders select arguments by index, so {1} is Tour and {2} the departure
                    // time as HH:mm; Route sits at index 0 and does not appear in the text.
                    // Example: Tour "12" at 06:30 gives "  Abfahrt 12  06:30  ".
                    return String.Format("  Abfahrt {1}  {2}  ", Route, Tour, DepartureTime.ToString("HH:mm"));
                }
                else
                {
                    // A departure not yet made shows as "offen" followed by the tour, without any
                    // time.
                    return String.Format("offen {1}", Route, Tour);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Same reference-compared list and selection pair as in RootModel, so replacing the list
        /// instance is what notifies bound views.
        /// </summary>
        private List<ContactItem> jobList;
        public List<ContactItem> JobList
        {
            get { return this.jobList; }
            set
            {
                if (this.jobList != value)
                {
                    this.jobList = value;
                    OnPropertyChanged(nameof(JobList));
                }
            }
        }
        private ContactItem selectedJob;
        public ContactItem SelectedJob
        {
            get { return this.selectedJob; }
            set
            {
                if (this.selectedJob != value)
                {
                    this.selectedJob = value;
                    OnPropertyChanged(nameof(SelectedJob));
                }
            }
        }
    }
}
