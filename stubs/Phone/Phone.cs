// The phone stand-in: it does what the phone's own half of the app and its renderers would do.
// It runs the app's main thread, sends the page lifecycle as pages are shown and hidden, answers
// alerts and action sheets from its settings or standard input, and prints what the user would
// see: each page shown, alert, toast, opened link, launched app and notification.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElvaRa.Controls;
using ElvaRa.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ElvaRa.Phone
{
    public class Phone : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread mainThread;
        readonly Queue<(string[], Action<string>)> pending = new Queue<(string[], Action<string>)>();
        List<Page> shown = new List<Page>();

        public static new Phone Current { get; private set; }

        public App App { get; private set; }

        /// <summary>
        /// The data folder the running app was launched on, where its properties are kept.
        /// </summary>
        public string DataFolder { get; private set; }

        // Settings: what the phone and its user answer.
        public ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();
        public HashSet<string> GrantedPermissions { get; } = new HashSet<string>();
        public bool GrantOnRequest { get; set; }
        public HashSet<string> InstalledApps { get; } = new HashSet<string>();
        public string PicturePath { get; set; }

        // What the user has seen.
        public List<string> Toasts { get; } = new List<string>();
        public List<string> OpenedLinks { get; } = new List<string>();
        public List<string> Alerts { get; } = new List<string>();
        public List<string> Launches { get; } = new List<string>();
        public Dictionary<int, string> Notifications { get; } = new Dictionary<int, string>();
        public List<Exception> Crashes { get; } = new List<Exception>();

        public Phone()
        {
            Current = this;
            mainThread = new Thread(Loop) { IsBackground = true, Name = "main" };
            mainThread.Start();

            Device.PlatformServices = new PlatformServices(this);
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesFile>();
            DependencyService.Register<IToastMessage, Toast>();
            DependencyService.Register<ILaunchApp, LaunchApp>();
            DependencyService.Register<IExternalMaps, ExternalMaps>();
            DependencyService.Register<IAppVersion, AppVersion>();
            DependencyService.Register<ILocalNotifications, LocalNotifications>();
            DependencyService.Register<IStoreReview, StoreReview>();
            DependencyService.Register<IPicturePicker, PicturePicker>();
            DependencyService.Register<PermissionHelper, Permissions>();

            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (page, args) =>
                Ask($"{args.Title}: {args.Message}", new[] { args.Accept, args.Cancel }.Where(b => b != null).ToArray(),
                    answer => args.Result.TrySetResult(answer != null && answer == args.Accept)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet", (page, args) =>
                Ask(args.Title, args.Buttons.Append(args.Cancel).Where(b => b != null).ToArray(),
                    answer => args.Result.TrySetResult(answer)));
        }

        public bool OnMainThread => Thread.CurrentThread == mainThread;

        /// <summary>
        /// Sends the running app, if any, to sleep, which saves its properties; then creates the
        /// app and starts it, handing it the link that opened it, if any.
        /// </summary>
        public void Launch(string link = null)
        {
            Run(() =>
            {
                App?.SendSleep();
                DataFolder = Xamarin.Essentials.FileSystem.AppDataDirectory;
                shown = new List<Page>();
                lock (pending)
                    pending.Clear();
                App = new App();
                App.PropertyChanged += (sender, e) =>
                {
                    // A new main page replaces everything shown, modal pages included.
                    if (e.PropertyName == nameof(Application.MainPage))
                        while (App.MainPage.Navigation.ModalStack.Count > 0)
                            App.MainPage.Navigation.PopModalAsync(false);
                };
                if (link != null)
                    App.SendOnAppLinkRequestReceived(new Uri(link));
                App.SendStart();
            });
        }

        public void Post(Action action) => queue.Add(action);

        public override void Post(SendOrPostCallback callback, object state) => Post(() => callback(state));

        /// <summary>
        /// Runs the action on the main thread and waits until it has run.
        /// </summary>
        public void Run(Action action)
        {
            if (OnMainThread)
            {
                action();
                return;
            }
            var done = new TaskCompletionSource<bool>();
            Post(() =>
            {
                try { action(); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
            });
            done.Task.GetAwaiter().GetResult();
        }

        public T Run<T>(Func<T> function)
        {
            T result = default;
            Run(() => { result = function(); });
            return result;
        }

        /// <summary>
        /// Waits, while the main thread goes on working, until the condition holds on it.
        /// </summary>
        public bool WaitFor(Func<bool> condition, int seconds = 10)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                if (Run(condition))
                    return true;
                Thread.Sleep(20);
            }
            return false;
        }

        /// <summary>
        /// The pages the user sees now: the top modal page, or the main page, with the flyout's
        /// menu and detail and each navigation page's current page.
        /// </summary>
        public List<Page> ShownPages()
        {
            var pages = new List<Page>();
            var root = Application.Current?.MainPage;
            Collect(root?.Navigation.ModalStack.LastOrDefault() ?? root, pages);
            return pages;
        }

        static void Collect(Page page, List<Page> pages)
        {
            if (page == null)
                return;
            pages.Add(page);
            if (page is FlyoutPage flyout)
            {
                Collect(flyout.Flyout, pages);
                Collect(flyout.Detail, pages);
            }
            else if (page is NavigationPage navigation)
            {
                Collect(navigation.CurrentPage, pages);
            }
        }

        public void Print(string line)
        {
            Console.WriteLine(line);
        }

        public void Open(string link)
        {
            lock (OpenedLinks)
                OpenedLinks.Add(link);
            Print("open: " + link);
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    ShowPages();
                }
                catch (Exception e)
                {
                    lock (Crashes)
                        Crashes.Add(e);
                    Print("crash: " + e);
                }
            }
        }

        /// <summary>
        /// Sends Disappearing to the pages no longer shown and Appearing to the newly shown ones,
        /// as a renderer does when pages are pushed, popped or replaced.
        /// </summary>
        void ShowPages()
        {
            var now = ShownPages();
            foreach (var page in shown.Where(p => !now.Contains(p)))
                page.SendDisappearing();
            var appearing = now.Where(p => !shown.Contains(p)).ToList();
            shown = now;
            foreach (var page in appearing)
            {
                page.IsPlatformEnabled = true;
                if (!(page is NavigationPage || page is FlyoutPage))
                    Print($"page: {page.GetType().Name} {page.Title}".TrimEnd());
            }
            foreach (var page in appearing)
                page.SendAppearing();
        }

        void Ask(string question, string[] choices, Action<string> answer)
        {
            lock (Alerts)
                Alerts.Add(question);
            Print($"alert: {question} [{string.Join(" | ", choices)}]");
            lock (pending)
                pending.Enqueue((choices, answer));
            if (Answers.TryDequeue(out var given))
                Answer(given);
            else if (!Console.IsInputRedirected)
                Task.Run(() => Answer(Console.ReadLine()?.Trim()));
        }

        /// <summary>
        /// Answers the oldest open alert with a button's text or number; with none open, the
        /// answer waits for the next alert.
        /// </summary>
        public void Answer(string given)
        {
            (string[] Choices, Action<string> Answer) alert;
            lock (pending)
            {
                if (pending.Count == 0)
                {
                    Answers.Enqueue(given);
                    return;
                }
                alert = pending.Dequeue();
            }
            var choice = int.TryParse(given, out var n) && n > 0 && n <= alert.Choices.Length ? alert.Choices[n - 1] : given;
            Print("answer: " + choice);
            Post(() => alert.Answer(choice));
        }
    }
}
