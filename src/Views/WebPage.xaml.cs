/*
 * Shows a URL in a WebView with a loading spinner, hides it behind offline notices when there is
 * no internet, and makes the back button step through web history before opening the main page's
 * drawer.
 */
using System.Web;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPage : ContentPage
    {

		private string title;

		public WebPage(string url, string Title)
		{
			base.Title = Title;
			title = Title;
			InitializeComponent();
			// Set after InitializeComponent, which creates WebContainer.
			WebContainer.Source = url; 
		}

		protected override void OnAppearing()
		{
			Analytics.TrackEvent($"{title} Page Visited");
			base.OnAppearing();
			// Rechecked on every appearance, so returning to the page updates which view shows.
			if (Connectivity.NetworkAccess != NetworkAccess.Internet)
			{
				WebContainer.IsVisible = false;
				NoInternet.IsVisible = true;
				NoInternet2.IsVisible = true;
				NoInternet3.IsVisible = true;
			}
			else
			{
				WebContainer.IsVisible = true;
				NoInternet.IsVisible = false;
				NoInternet2.IsVisible = false;
				NoInternet3.IsVisible = false;
			}

		}

		public void OnNavigating(object sender, WebNavigatingEventArgs e)
		{
			activity_indicator.IsVisible = true;
			activity_indicator.IsRunning = true;
		}
		public void OnNavigated(object sender, WebNavigatedEventArgs e)
		{
			activity_indicator.IsVisible = false;
			activity_indicator.IsRunning = false;
		}

		MainPage RootPage => Application.Current.MainPage as MainPage;

		protected override bool OnBackButtonPressed()
		{
			if (WebContainer.CanGoBack)
			{
				WebContainer.GoBack();
				return true;
			}
			RootPage.IsPresented = true; // Open Drawer when back button pressed

			// Returning true in both branches means the system never handles back itself, so this
			// page is not popped by it.
			return true;
		}

	}
}
