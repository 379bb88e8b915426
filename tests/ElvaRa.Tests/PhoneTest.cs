using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ElvaRa.Helpers;
using ElvaRa.Models;
using ElvaRa.Server;
using ElvaRa.Views;
using Plugin.Calendars;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElvaRa.Tests
{
    /// <summary>
    /// Each test starts on a fresh install (empty data folder) of the app on the phone stand-in,
    /// online, against the API stand-in that the first test starts for the whole run.
    /// </summary>
    public abstract class PhoneTest
    {
        static readonly Lazy<Phone.Phone> started = new Lazy<Phone.Phone>(Start);

        protected Phone.Phone Phone => started.Value;

        /// <summary>
        /// The toast of a profile call made with an expired or missing token.
        /// </summary>
        protected const string Expired = "Your session has expired, Please login again.";

        static Phone.Phone Start()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("BRGAPI", url);
            DiagnosticListener.AllListeners.Subscribe(new Requests());
            Api.Create(url).StartAsync().Wait();
            return new Phone.Phone();
        }

        protected PhoneTest()
        {
            // What the previous test's requests store lands in that test's own folder.
            Settle();
            Phone.Run(() =>
            {
                FileSystem.AppDataDirectory = Path.Combine(Path.GetTempPath(), "elvara-tests", Guid.NewGuid().ToString("N"));
                Connectivity.NetworkAccess = NetworkAccess.Internet;
                Geolocation.CurrentLocation = null;
                Geolocation.IsEnabled = true;
                CrossFingerprint.Current.Availability = FingerprintAvailability.NoSensor;
                CrossFingerprint.Current.ScanResult = FingerprintAuthenticationResultStatus.Succeeded;
                CrossCalendars.Current.Calendars.Clear();
                Phone.Answers.Clear();
                Phone.GrantedPermissions.Clear();
                Phone.GrantOnRequest = false;
                Phone.InstalledApps.Clear();
                Phone.PicturePath = null;
                Phone.Toasts.Clear();
                Phone.OpenedLinks.Clear();
                Phone.Alerts.Clear();
                Phone.Launches.Clear();
                Phone.Notifications.Clear();
                Phone.Crashes.Clear();
            });
        }

        /// <summary>
        /// Waits until no request of the app is in flight and the main thread has run what they
        /// handed it.
        /// </summary>
        protected void Settle()
        {
            do
            {
                Assert.True(SpinWait.SpinUntil(() => Requests.InFlight == 0, 10000), "the requests in flight");
                Phone.Run(() => { });
                Thread.Sleep(50);
            }
            while (Requests.InFlight > 0);
        }

        /// <summary>
        /// Counts the HTTP requests in flight.
        /// </summary>
        class Requests : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public static int InFlight;

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.Request")
                    Interlocked.Increment(ref InFlight);
                else if (e.Key == "System.Net.Http.Response")
                    Interlocked.Decrement(ref InFlight);
            }

            public void OnCompleted() { }

            public void OnError(Exception error) { }
        }

        /// <summary>
        /// The signed-in patient's token, or null.
        /// </summary>
        protected object Token => Phone.Run(() => Application.Current.Properties.TryGetValue("access_token", out var token) ? token : null);

        /// <summary>
        /// Stores the item in the app's database, as a download or an earlier visit would.
        /// </summary>
        protected void Store<T>(T item) where T : BaseItem, new()
        {
            Phone.Run(() =>
            {
                var database = new Database("RALVEVAN");
                database.CreateTable<T>();
                database.SaveItem(item);
            });
        }

        protected MainPage Main => Phone.Run(() => (MainPage)Application.Current.MainPage);

        /// <summary>
        /// The page the user sees on top: the top modal page, or the main page.
        /// </summary>
        protected Page Top => Phone.Run(() => Phone.ShownPages().FirstOrDefault());

        /// <summary>
        /// The page on top of the main page's detail.
        /// </summary>
        protected Page Current => Phone.Run(() => ((NavigationPage)Main.Detail).CurrentPage);

        /// <summary>
        /// Launches the app and opens this menu entry, as the side menu does.
        /// </summary>
        protected T Open<T>(MenuItemType id) where T : Page
        {
            Phone.Launch();
            Shown<WelcomePage>();
            Phone.Run(() => Main.NavigateFromMenu((int)id));
            return Shown<T>();
        }

        /// <summary>
        /// Waits until a page of this type is shown, and returns the newest one.
        /// </summary>
        protected T Shown<T>() where T : Page
        {
            T page = null;
            Assert.True(Phone.WaitFor(() => (page = Phone.ShownPages().OfType<T>().LastOrDefault()) != null), typeof(T).Name + " is not shown");
            return page;
        }

        /// <summary>
        /// Opens SignInPage as the menu's Sign In button does.
        /// </summary>
        protected void OpenSignIn()
        {
            var menu = Shown<MenuPage>();
            Phone.Run(() => menu.SignInAsync(null, null));
        }

        /// <summary>
        /// Opens SignInPage from the menu, unless it is shown, and signs in with these credentials.
        /// </summary>
        protected SignInPage SignIn(string email, string password)
        {
            if (!Phone.Run(() => Phone.ShownPages().OfType<SignInPage>().Any()))
                OpenSignIn();
            var page = Shown<SignInPage>();
            Type(page.FindByName<Entry>("txtUserEmail"), email);
            Type(page.FindByName<Entry>("txtUserPas"), password);
            Tap(Find<Button>(page, b => b.Text == "LogIn"));
            return page;
        }

        protected void Until(Func<bool> condition, string what)
        {
            Assert.True(Phone.WaitFor(condition), what);
        }

        protected void Tap(Button button) => Phone.Run(() => ((IButtonController)button).SendClicked());

        protected void Tap(ImageButton button) => Phone.Run(() => ((IButtonController)button).SendClicked());

        protected void Type(InputView input, string text) => Phone.Run(() => input.Text = text);

        protected void Select(ListView list, object item) => Phone.Run(() => list.SelectedItem = item);

        /// <summary>
        /// The views of the list's row for this item, built as its renderer would build them, from
        /// the list's item template or the one given (e.g. its group header template).
        /// </summary>
        protected View Row(ListView list, object item, DataTemplate template = null)
        {
            return Phone.Run(() =>
            {
                var cell = (ViewCell)(template ?? list.ItemTemplate).CreateContent();
                cell.BindingContext = item;
                cell.Parent = list;
                return cell.View;
            });
        }

        protected static T Find<T>(Element root, Func<T, bool> match = null) where T : Element
        {
            if (root is T found && (match == null || match(found)))
                return found;
            return ((IElementController)root).LogicalChildren.Select(child => Find(child, match)).FirstOrDefault(e => e != null);
        }

        protected static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        protected void NoCrash()
        {
            Assert.Empty(Phone.Crashes);
        }
    }
}
