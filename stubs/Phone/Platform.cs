// Stand-in for what a phone's platform project does for Xamarin.Forms: Device.PlatformServices with
// one UI thread (timers, main-thread calls and async continuations run there), named font sizes,
// the system resources, the alerts and action sheets a page shows, and Appearing/Disappearing as
// pages come and go. Members that nothing calls throw.
using System.Collections.Concurrent;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>The phone's UI thread: runs posted work one at a time, in order.</summary>
    public class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new();
        readonly Thread thread;

        public UiThread()
        {
            thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var work in queue.GetConsumingEnumerable())
                {
                    try { work(); }
                    catch (Exception e) { Console.Error.WriteLine("Fehler in der App: " + e); }
                }
            }) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        /// <summary>Runs the work on the UI thread and waits for its result.</summary>
        public T Invoke<T>(Func<T> work)
        {
            if (IsCurrent)
                return work();
            var done = new TaskCompletionSource<T>();
            queue.Add(() =>
            {
                try { done.SetResult(work()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>Runs the work on the UI thread and waits until it is done.</summary>
        public void Invoke(Action work) => Invoke(() => { work(); return true; });
    }

    /// <summary>An alert or action sheet waiting for the user's choice.</summary>
    public class Dialog
    {
        public string Title, Message;
        public string[] Choices;
        public Action<string> Choose;
    }

    public class PlatformServices : IPlatformServices
    {
        readonly UiThread ui;
        /// <summary>A restart of the app stops the timers of the one before.</summary>
        public int Generation;

        public PlatformServices(UiThread ui) => this.ui = ui;

        public bool IsInvokeRequired => !ui.IsCurrent;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => ui.Post(_ => action(), null);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            int generation = Generation;
            Timer timer = null;
            timer = new Timer(_ => ui.Post(__ =>
            {
                if (generation != Generation || !callback())
                    timer.Dispose();
            }, null), null, interval, interval);
        }

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small or NamedSize.Caption => 12,
            NamedSize.Large => 22,
            NamedSize.Title => 24,
            NamedSize.Header => 32,
            _ => 16,
        };

        public Color GetNamedColor(string name) => Color.Default;

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

        public Ticker CreateTicker() => throw new NotImplementedException();
        public string GetHash(string input) => throw new NotImplementedException();
        public string GetMD5Hash(string input) => throw new NotImplementedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotImplementedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotImplementedException();
        public void OpenUriAction(Uri uri) => throw new NotImplementedException();
        public void QuitApplication() => throw new NotImplementedException();
    }

    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>The phone: starts the app on its UI thread and stands in for what the platform shows.</summary>
    public static class Handset
    {
        public static readonly UiThread Ui = new();
        /// <summary>Alerts and action sheets not yet answered, oldest first.</summary>
        public static readonly ConcurrentQueue<Dialog> Dialogs = new();
        public static event Action<Dialog> DialogShown;
        static PlatformServices services;
        static Page shown;

        /// <summary>What Forms.Init does on a phone; once a process.</summary>
        public static void Init()
        {
            services = new PlatformServices(Ui);
            Device.PlatformServices = services;
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(services, Page.AlertSignalName, (_, alert) => Show(new Dialog
            {
                Title = alert.Title,
                Message = alert.Message,
                Choices = new[] { alert.Accept, alert.Cancel }.Where(c => c != null).ToArray(),
                Choose = choice => alert.SetResult(choice == alert.Accept),
            }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(services, Page.ActionSheetSignalName, (_, sheet) => Show(new Dialog
            {
                Title = sheet.Title,
                Choices = sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel).Where(c => c != null).ToArray(),
                Choose = sheet.SetResult,
            }));
        }

        static void Show(Dialog dialog)
        {
            Dialogs.Enqueue(dialog);
            DialogShown?.Invoke(dialog);
        }

        /// <summary>Starts the app anew, as a phone does after the app was closed.</summary>
        public static BRARERIX.App Launch() => Ui.Invoke(() =>
        {
            services.Generation++;
            Dialogs.Clear();
            shown = null;
            var app = new BRARERIX.App();
            app.ModalPushed += (_, _) => Refresh();
            app.ModalPopped += (_, _) => Refresh();
            if (app.MainPage is NavigationPage navigation)
            {
                navigation.Pushed += (_, _) => Refresh();
                navigation.Popped += (_, _) => Refresh();
                navigation.PoppedToRoot += (_, _) => Refresh();
            }
            Refresh();
            return app;
        });

        /// <summary>The page on the screen: the top of the modal stack, else the navigation page's current page.</summary>
        public static Page CurrentPage
        {
            get
            {
                var main = Application.Current.MainPage;
                return main.Navigation.ModalStack.LastOrDefault() ?? (main as NavigationPage)?.CurrentPage ?? main;
            }
        }

        /// <summary>The page that leaves the screen disappears, the one that comes appears.</summary>
        static void Refresh()
        {
            var page = CurrentPage;
            if (page == shown)
                return;
            shown?.SendDisappearing();
            shown = page;
            // A page on the screen has its renderer: alerts and action sheets may show from now on.
            ((IVisualElementController)page).IsPlatformEnabled = true;
            page.SendAppearing();
        }

        /// <summary>The phone's back key.</summary>
        public static void Back() => Ui.Invoke(() =>
        {
            var main = Application.Current.MainPage;
            return main.Navigation.ModalStack.Count > 0 ? main.Navigation.PopModalAsync() : main.Navigation.PopAsync();
        });
    }
}
