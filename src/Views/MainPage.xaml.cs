using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElvaRa.Helpers;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;

namespace ElvaRa.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPage : MasterDetailPage
	{

        private bool showingDiablog = false;
		public MainPage()
		{
			InitializeComponent();
			// Popover makes the menu overlay the detail page, so every menu navigation below
			// clears IsPresented to close it.
			this.MasterBehavior = MasterBehavior.Popover;

            // Id 0 maps to the detail navigation page built in XAML, so the welcome entry reuses
            // it instead of building a second one.
            MenuPages.Add(0, (NavigationPage)Detail);
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

        }

        /// <summary>
        /// Unknown ids fall back to WelcomePage. Only ids 26 and 29 read extra; the other cases
        /// ignore it.
        /// </summary>
        public ContentPage GetPageFromID(int id, string extra)
        {
            switch (id)
            {
                case 1:
                    return new WebPage("https://calllog.sample-hospital.example/staging", "CallLog");
                case 6:
					return new WebPage("https://appointments.sample-hospital.example/", "Book an Appointment");
				case 7:
                    return new WebPage("https://paymybill.sample-hospital.example/s/guest-payment", "Pay My Bill");
                case 3:
                    return new LocationPage();
                case 8:
                    return new FeedbackPage();
                case 10:
                    return new MyPrescriptionsPage();
                case 11:
                    return new MyProfile(false);
                case 12:
                    return new WebPage("https://tour.sample-hospital.example/tour", "Virtual Tour");
                case 16:
                    return new WebPage("https://selfservice.sample-hospital.example/m/mReset", "Reset Password");
                case 18:
                    return new WebPage("https://selfservice.sample-hospital.example/m/mUnlock", "Unlock Account");
                case 17:
					return new WebPage("https://selfservice.sample-hospital.example/m/mAuthorization.do?isMobile=true", "Account");
                case 19:
                    return new WebPage("https://careers.sample-hospital.example/#/search", "Careers");
                case 4:
                    return new MyCarPage();
                case 20:
                    return new CorporateDir();
                case 21:
                    return new MyAllergiesPage();
                case 22:
                    return new WaitTimesPage();
                case 23:
                    return new MyHealthProfileAboutPage();
                case 24:
                    return new SettingsPage();
                case 25:
					return new WebPage("https://pharmacy.sample-hospital.example/", "My Pharmacy");
				case 26:
                    return new SurgeryListPage(extra);
                case 27:
                    return new EventsPage();
                case 28:
                    return new ProviderPage();
                case 29:
                    return new StarRatingPage(extra);
                default:
                    return new WelcomePage();
            } 
        }
        /// <summary>
        /// Root navigation pages cached by menu id, so returning to a menu entry shows the same
        /// page with its state kept.
        /// </summary>
        private Dictionary<int, NavigationPage> MenuPages = new Dictionary<int, NavigationPage>();
        /// <summary>
        /// Pages pushed from detail, cached by id. A non-null extra, or a cached page still held in
        /// a navigation stack, gets a new page.
        /// </summary>
        private Dictionary<int, Page> DetailPages = new Dictionary<int, Page>();
        public async Task NavigateFromMenu(int id, bool isDetail = false, string extra = null)
        {
            if (isDetail)
            {
                NavigateFromDetail(id, extra);
            }
            else
            {
                // Id 14 opens no page. It asks which portal app to launch and hands off to another
                // app.
                if (id == 14)
                {
                    // Cancel or dismissing the sheet gives a non-matching answer, which falls to
                    // the default case. That value is still sent to analytics.
                    string answer = await DisplayActionSheet("Which Portal Would You Like to Connect to?", "Cancel", null, "My Health Profile", "Healow Mom",
                        "I don’t have a portal account.");

                    Analytics.TrackEvent("Patient Portal Page Visited", new Dictionary<string, string> {
                        {"Option Selected", answer}});
                  
                    switch (answer)
                    {
                        case "My Health Profile":
                            DependencyService.Get<Controls.ILaunchApp>().Show("com.ecw.healow");
                            break;
                        case "Healow Mom":
                            DependencyService.Get<Controls.ILaunchApp>().Show("com.ecw.healowmom");
                            break;
                        case "I don’t have a portal account.":
                            NavigateFromDetail(23, extra);
                            break;
                        default:
                            break;
                    }

                }
                else if (id == 4)
                {
                    if (DependencyService.Get<Helpers.PermissionHelper>().hasLocationPermission())
                    {
                        // The location page is built only after permission is granted, then cached
                        // like the other menu pages.
                        if (!MenuPages.ContainsKey(id))
                        {
                            MenuPages.Add(id, new NavigationPage(GetPageFromID(id, extra)));
                        }
                        var p = MenuPages[id];
                        if (p != null)
                        {
                            Detail = p;
                            if (Device.RuntimePlatform == Device.Android)
                                await Task.Delay(100);

                            IsPresented = false;
                        }
                    }
                    else
                    {
                        // Stops repeated taps from stacking several permission alerts. The flag is
                        // reset on both answers so the next tap can ask again.
                        if (!showingDiablog)
                        {
                            showingDiablog = true;
                            var answer = await DisplayAlert("Location Permission is Required", "To enable this feature, go into your phone setting and allow location services for the Hospital Mobile App", 
                                                "Turn on Location", "Dismiss");
                            if (answer)
                            {
                                showingDiablog = false;
                                // iOS can only send the user to the app's settings page. Android
                                // asks for the permission at runtime.
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    Device.OpenUri(new Uri("app-settings:"));
                                }
                                if (Device.RuntimePlatform == Device.Android)
                                {
                                    DependencyService.Get<Helpers.PermissionHelper>().RequestLocationPermission();
                                }
                            }
                            else
                            {
                                showingDiablog = false;
                            }
                        }
                    }

                }
                else
                {
                    NavigationPage p;
                    // A non-null extra always gets a fresh, uncached page, because its content
                    // depends on that value.
                    if (extra != null)
                    {
                        p = new NavigationPage(GetPageFromID(id, extra));
                    }
                    else if (!MenuPages.ContainsKey(id))
                    {
                        MenuPages.Add(id, new NavigationPage(GetPageFromID(id, extra)));
                        p = MenuPages[id];
                    }
                    else
                    {
                        p = MenuPages[id];
                    }

                    if (p != null)
                    {
                        Detail = p;
                        if (Device.RuntimePlatform == Device.Android)
                            await Task.Delay(100);

                        IsPresented = false;
                    }
                }
            }
           
        }

        /// <summary>
        /// Pushes onto the current detail stack instead of replacing Detail, so the back button
        /// returns to the previous page.
        /// </summary>
        public async Task NavigateFromDetail(int id, string extra)
        {
            
            // Same portal choice as in NavigateFromMenu, reached from inside a detail page.
            if (id == 14)
            {
                string answer = await DisplayActionSheet("Which Portal Would You Like to Connect to?", "Cancel", null, "My Health Profile", "Healow Mom",
                    "I don’t have a portal account.");

                Analytics.TrackEvent("Patient Portal Page Visited", new Dictionary<string, string> {
                    {"Option Selected", answer}});

                switch (answer)
                {
                    case "My Health Profile":
                        DependencyService.Get<Controls.ILaunchApp>().Show("com.ecw.healow");
                        break;
                    case "Healow Mom":
                        DependencyService.Get<Controls.ILaunchApp>().Show("com.ecw.healowmom");
                        break;
                    case "I don’t have a portal account.":
                        NavigateFromDetail(23, extra);
                        break;
                    default:
                        break;
                }
                // Returns before IsPresented is cleared, so the menu state is left as it was for
                // this choice.
                return;

            }
            else if (id == 4)
            {
                if(DependencyService.Get<Helpers.PermissionHelper>().hasLocationPermission())
                {
				    if (!DetailPages.ContainsKey(id))
				    {
					    DetailPages.Add(id, GetPageFromID(id, extra));
				    }
				    var p = DetailPages[id];
                    await ((MainPage)Application.Current.MainPage).Detail.Navigation.PushAsync(p);
                }
                else
                {
                    // Unlike the menu path, no flag guards this alert, so every call shows it.
                    var answer = await this.DisplayAlert("Location Permission is Required", "To enable this feature, go into your phone setting and allow location services for the Hospital Mobile App",
                                        "Turn on Location", "Dismiss");
                    if (answer)
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            Device.OpenUri(new Uri("app-settings:"));
                        }
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            DependencyService.Get<Helpers.PermissionHelper>().RequestLocationPermission();
                        }
                    }
                }
            }
            else
            {
				if (extra != null || !DetailPages.ContainsKey(id) || DetailPages[id].Parent != null)
				{
					DetailPages[id] = GetPageFromID(id, extra);
				}
				var p = DetailPages[id];
                // Casts the application's main page, so this assumes a MainPage is the current
                // root.
                var m = (Application.Current.MainPage as MainPage);
                // Skips the push when a page of the same type is already on top, which avoids
                // stacking duplicates from repeated taps.
                if (m.Detail.Navigation.NavigationStack[m.Detail.Navigation.NavigationStack.Count-1].GetType() != p.GetType())
                {
                    await m.Detail.Navigation.PushAsync(p);

                }
            }

            IsPresented = false;
        }
    } 
}
