using System.Net;
using System.Net.Sockets;
using BRARERIX;
using Phone;
using TourService;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BRARERIX.Tests
{
    /// <summary>
    /// Runs the app on the phone stand-in against the tour webservice stand-in, each test with a
    /// new app, empty settings and the seeded store; finds and uses things as the text screen does.
    /// </summary>
    public abstract class PhoneTest
    {
        static readonly TourServer server;
        protected static readonly List<string> Spoken = new();

        static PhoneTest()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            server = new TourServer(Seed(), port);
            server.Start();
            Constants.BaseAddressAPI = $"http://127.0.0.1:{port}/api/";
            App.Speech = new RecordedSpeech();
            Handset.Init();
        }

        protected PhoneTest()
        {
            Environment.SetEnvironmentVariable("PREFERENCES_FILE", Path.Combine(Directory.CreateTempSubdirectory().FullName, "preferences.txt"));
            DeviceDisplay.MainDisplayInfo = new DisplayInfo(1000, DisplayOrientation.Portrait);
            server.Store = Seed();
            Spoken.Clear();
        }

        static Store Seed() => Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));

        protected static Store Saved => server.Store;

        /// <summary>Stores a login as the Login page does, or as versions before SecureStorage did.</summary>
        protected static void StoreLogin(string user, string password, string mandant, string colorcode = "1", bool earlierVersion = false)
        {
            Preferences.Set("User", user);
            if (earlierVersion)
                Preferences.Set("Pass", password);
            else
                SecureStorage.SetAsync("Pass", password).Wait();
            Preferences.Set("Mandant", mandant);
            Preferences.Set("Colorcode", colorcode);
        }

        /// <summary>A new start of the app: a new process has these at their first values.</summary>
        protected static App Start()
        {
            // A login that the last test started and left running would set its token afterwards.
            WaitUntil(() => !App.ConnectionActive);
            Handset.Ui.Invoke(() =>
            {
                App.ServiceTokenFailure = 0;
                App.ConnectionActive = false;
                App.Drivings = null;
                App.DriverContactNo = "";
            });
            return Handset.Launch();
        }

        /// <summary>Starts with fritz's login stored and taps "Weiter" once it shows.</summary>
        protected static void StartTour()
        {
            StoreLogin("fritz", "geheim1", "Nord");
            Start();
            Tap("Weiter");
            WaitFor("Tour: ");
        }

        /// <summary>Runs the steps while the given address of RestService points at a port where nothing answers.</summary>
        protected static void WhileDown(ref string address, Action steps)
        {
            var kept = address;
            address = kept.Replace(Constants.BaseAddressAPI, "http://127.0.0.1:9/api/");
            try { steps(); }
            finally { address = kept; }
        }

        protected static T OnUi<T>(Func<T> work) => Handset.Ui.Invoke(work);

        protected static void OnUi(Action work) => Handset.Ui.Invoke(work);

        protected static Page CurrentPage => OnUi(() => Handset.CurrentPage);

        protected static string ScreenText => OnUi(() => Screen.Text(Screen.Read(Handset.CurrentPage)));

        /// <summary>Waits until a line of the screen holds the text (or is the text, when whole); gives that line.</summary>
        protected static string WaitFor(string text, int seconds = 10, bool whole = false)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            string screen;
            do
            {
                screen = ScreenText;
                var line = screen.Split('\n').FirstOrDefault(l => whole ? l.Trim() == text : l.Contains(text));
                if (line != null)
                    return line;
                Thread.Sleep(100);
            } while (DateTime.Now < until);
            throw new Xunit.Sdk.XunitException($"\"{text}\" not on the screen:\n{screen}");
        }

        protected static void WaitUntil(Func<bool> done, int seconds = 10)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!OnUi(done))
            {
                if (DateTime.Now > until)
                    throw new Xunit.Sdk.XunitException("timed out; the screen:\n" + ScreenText);
                Thread.Sleep(100);
            }
        }

        /// <summary>Taps (or types the value into) the first usable thing whose text holds the given text.</summary>
        protected static void Tap(string text, string value = "")
        {
            WaitFor(text);
            OnUi(() =>
            {
                Screen.Usable(Screen.Read(Handset.CurrentPage)).First(t => t.Text.Contains(text)).Use(value);
            });
        }

        /// <summary>Types the values into the page's entries and editors in order; null leaves one as it is.</summary>
        protected static void Type(params string[] values) => OnUi(() =>
        {
            var entries = Screen.Usable(Screen.Read(Handset.CurrentPage)).Where(t => t.Text.Contains("[Eingabe]")).ToList();
            for (int i = 0; i < values.Length; i++)
                if (values[i] != null)
                    entries[i].Use(values[i]);
        });

        /// <summary>Waits for an alert or action sheet, answers it and gives its message.</summary>
        protected static string Answer(string choice)
        {
            Dialog dialog = null;
            WaitUntil(() => Handset.Dialogs.TryDequeue(out dialog));
            Assert.Contains(choice, dialog.Choices);
            OnUi(() => dialog.Choose(choice));
            return dialog.Message ?? dialog.Title;
        }

        class RecordedSpeech : ITextToSpeech
        {
            public void Speak(string text) => Spoken.Add(text);
        }
    }
}
