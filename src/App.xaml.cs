using System;
using ElvaRa.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElvaRa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Run after a successful Facebook sign-in with its token; SignInPage sets it.
        /// </summary>
        public static Action<string> PostSuccessFacebookAction { get; set; }

        public App()
        {
            InitializeComponent();

            MainPage = new MainPage();
        }

        /// <summary>
        /// Keeps the link that opened the app, e.g. https://surgerytracker.example/26/1234, for
        /// WelcomePage to open the page it names when it next appears.
        /// </summary>
        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            Preferences.Set("ToLoad", uri.ToString());
            base.OnAppLinkRequestReceived(uri);
        }
    }
}
