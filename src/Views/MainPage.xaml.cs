/*
 * Turns menu item ids into pages and shows them in the menu-and-detail layout. GetPageFromID
 * builds a new page for an id. NavigateFromMenu replaces the whole detail with a NavigationPage,
 * cached per id in MenuPages. NavigateFromDetail pushes onto the current detail's navigation
 * stack, using pages cached in DetailPages. Two ids take their own path: Portal asks which portal
 * to open and then launches another app or opens an about page, and Car checks location permission
 * first and otherwise offers to turn it on. Most paths end by clearing IsPresented so the menu
 * closes.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElvaRa.Helpers;
using ElvaRa.Models;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;

namespace ElvaRa.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPage : MasterDetailPage
	{

        /// <summary>
        /// Set while the permission alert opened by NavigateFromMenu is showing, so a second Car
        /// tap during that time shows no second alert. Both answers reset it. NavigateFromDetail
        /// neither reads nor sets it.
        /// </summary>
        private bool showingDialog = false;
		public MainPage()
		{
			InitializeComponent();
			// With Popover the menu slides over the detail, so the navigation methods hide it by
			// setting IsPresented to false.
			this.MasterBehavior = MasterBehavior.Popover;

            // Welcome maps to the detail navigation page built in XAML, so the welcome entry
            // reuses it instead of building a second one.
            MenuPages.Add((int)MenuItemType.Welcome, (NavigationPage)Detail);
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

        }

        /// <summary>
        /// Unknown ids fall back to WelcomePage. Only SurgeryTracker and Survey read extra; the other
        /// cases ignore it.
        /// </summary>
        public ContentPage GetPageFromID(int id, string extra)
        {
            // Each call builds a new page, and callers do any caching. Web entries share WebPage
            // and differ only in address and title.
            switch (id)
            {
                case (int)MenuItemType.CallLog:
                    return new WebPage("https://calllog.sample-hospital.example/staging", "CallLog");
                case (int)MenuItemType.Book:
					return new WebPage("https://appointments.sample-hospital.example/", "Book an Appointment");
				case (int)MenuItemType.DesktopWeb:
                    return new WebPage("https://paymybill.sample-hospital.example/s/guest-payment", "Pay My Bill");
                case (int)MenuItemType.Locations:
                    return new LocationPage();
                case (int)MenuItemType.Feedback:
                    return new FeedbackPage();
                case (int)MenuItemType.MyPrescriptions:
                    return new MyPrescriptionsPage();
                case (int)MenuItemType.MyProfile:
                    return new MyProfile(false);
                case (int)MenuItemType.VirtualTour:
                    return new WebPage("https://tour.sample-hospital.example/tour", "Virtual Tour");
                case (int)MenuItemType.SelfServiceReset:
                    return new WebPage("https://selfservice.sample-hospital.example/m/mReset", "Reset Password");
                case (int)MenuItemType.SelfServiceUnlock:
                    return new WebPage("https://selfservice.sample-hospital.example/m/mUnlock", "Unlock Account");
                case (int)MenuItemType.SelfServiceAccount:
					return new WebPage("https://selfservice.sample-hospital.example/m/mAuthorization.do?isMobile=true", "Account");
                case (int)MenuItemType.Careers:
                    return new WebPage("https://careers.sample-hospital.example/#/search", "Careers");
                case (int)MenuItemType.Car:
                    return new MyCarPage();
                case (int)MenuItemType.CorpDir:
                    return new CorporateDir();
                case (int)MenuItemType.Allergies:
                    return new MyAllergiesPage();
                case (int)MenuItemType.WaitTimes:
                    return new WaitTimesPage();
                case (int)MenuItemType.MyHealthProfileAboutPage:
                    return new MyHealthProfileAboutPage();
                case (int)MenuItemType.Settings:
                    return new SettingsPage();
                case (int)MenuItemType.MyPharmacy:
					return new WebPage("https://pharmacy.sample-hospital.example/", "My Pharmacy");
				case (int)MenuItemType.SurgeryTracker:
                    return new SurgeryListPage(extra);
                case (int)MenuItemType.Events:
                    return new EventsPage();
                case (int)MenuItemType.Providers:
                    return new ProviderPage();
                case (int)MenuItemType.Survey:
                    return new StarRatingPage(extra);
                default:
                    return new WelcomePage();
            } 
        }
        /// <summary>
        /// One NavigationPage per menu id, so going back to a menu entry brings back its navigation
        /// stack instead of a new one. The constructor seeds the Welcome entry. Pages built with a
        /// non-null extra are never stored here.
        /// </summary>
        private Dictionary<int, NavigationPage> MenuPages = new Dictionary<int, NavigationPage>();
        /// <summary>
        /// Pages pushed from detail, cached by id. A non-null extra, or a cached page still held in
        /// a navigation stack, gets a new page.
        /// </summary>
        private Dictionary<int, Page> DetailPages = new Dictionary<int, Page>();
        /// <summary>
        /// With isDetail set, the call goes to NavigateFromDetail and the page is pushed onto the
        /// current detail. Otherwise the detail itself is replaced.
        /// </summary>
        public async Task NavigateFromMenu(int id, bool isDetail = false, string extra = null)
        {
            if (isDetail)
            {
                NavigateFromDetail(id, extra);
            }
            else
            {
                // Portal opens no page. It asks which portal app to launch and hands off to another
                // app.
                if (id == (int)MenuItemType.Portal)
                {
                    // The answer is the text of the tapped button, and the switch below compares
                    // it with the same literals, so a button label and its case must change
                    // together.
                    string answer = await DisplayActionSheet("Which Portal Would You Like to Connect to?", "Cancel", null, "My Health Profile", "Healow Mom",
                        "I don’t have a portal account.");

                    // Logged before the switch, so every answer is recorded, including a cancel.
                    Analytics.TrackEvent("Patient Portal Page Visited", new Dictionary<string, string> {
                        {"Option Selected", answer}});
                  
                    switch (answer)
                    {
                        case "My Health Profile":
                            // DependencyService supplies the platform's ILaunchApp, which is given
                            // the identifier of the app to open.
                            DependencyService.Get<Controls.ILaunchApp>().Show("com.ecw.healow");
                            break;
                        case "Healow Mom":
                            DependencyService.Get<Controls.ILaunchApp>().Show("com.ecw.healowmom");
                            break;
                        case "I don’t have a portal account.":
                            // A user with no portal account gets the about page pushed onto the
                            // current detail instead of replacing it.
                            NavigateFromDetail((int)MenuItemType.MyHealthProfileAboutPage, extra);
                            break;
                        default:
                            break;
                    }

                }
                else if (id == (int)MenuItemType.Car)
                {
                    // Permission is checked on every tap, and the Car page is only built and
                    // cached once permission is granted.
                    if (DependencyService.Get<Helpers.PermissionHelper>().hasLocationPermission())
                    {
                        if (!MenuPages.ContainsKey(id))
                        {
                            MenuPages.Add(id, new NavigationPage(GetPageFromID(id, extra)));
                        }
                        var p = MenuPages[id];
                        if (p != null)
                        {
                            Detail = p;
                            // On Android the menu closes 100 ms after Detail is replaced. Other
                            // platforms close it at once.
                            if (Device.RuntimePlatform == Device.Android)
                                await Task.Delay(100);

                            IsPresented = false;
                        }
                    }
                    else
                    {
                        if (!showingDialog)
                        {
                            showingDialog = true;
                            // True for "Turn on Location", false for "Dismiss".
                            var answer = await DisplayAlert("Location Permission is Required", "To enable this feature, go into your phone setting and allow location services for the Hospital Mobile App", 
                                                "Turn on Location", "Dismiss");
                            if (answer)
                            {
                                showingDialog = false;
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    // On iOS the app-settings: URI opens this app's page in the
                                    // Settings app. On Android the helper asks for the permission
                                    // instead. Neither branch opens the Car page afterwards, so
                                    // the user must tap again.
                                    Device.OpenUri(new Uri("app-settings:"));
                                }
                                if (Device.RuntimePlatform == Device.Android)
                                {
                                    DependencyService.Get<Helpers.PermissionHelper>().RequestLocationPermission();
                                }
                            }
                            else
                            {
                                showingDialog = false;
                            }
                        }
                    }

                }
                else
                {
                    NavigationPage p;
                    // A non-null extra always gets a new, uncached page, which leaves any cached
                    // entry for that id unchanged. Example: id Survey with extra "x" builds new
                    // StarRatingPage("x") inside a new NavigationPage, and MenuPages stays as it
                    // was.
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
        /// Pushes onto the Detail of Application.Current.MainPage cast to MainPage, so it relies on
        /// this page being the application's main page.
        /// </summary>
        public async Task NavigateFromDetail(int id, string extra)
        {
            
            if (id == (int)MenuItemType.Portal)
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
                        // This call re-enters the method with the about-page id, which takes the
                        // general branch below.
                        NavigateFromDetail((int)MenuItemType.MyHealthProfileAboutPage, extra);
                        break;
                    default:
                        break;
                }
                // Returns before the IsPresented line at the end, so choosing a portal leaves the
                // menu state unchanged.
                return;

            }
            else if (id == (int)MenuItemType.Car)
            {
                if(DependencyService.Get<Helpers.PermissionHelper>().hasLocationPermission())
                {
				    // The Car page is cached once and never rebuilt. Unlike the general branch,
				    // this one checks neither extra nor Parent, so the same instance is pushed
				    // every time.
				    if (!DetailPages.ContainsKey(id))
				    {
					    DetailPages.Add(id, GetPageFromID(id, extra));
				    }
				    var p = DetailPages[id];
                    await ((MainPage)Application.Current.MainPage).Detail.Navigation.PushAsync(p);
                }
                else
                {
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
				// The indexer both adds and replaces entries. Example: the first Events push finds
				// no key, so it builds and caches an EventsPage. A later tap while that page still
				// has a Parent builds a new EventsPage and replaces the cached one.
				if (extra != null || !DetailPages.ContainsKey(id) || DetailPages[id].Parent != null)
				{
					DetailPages[id] = GetPageFromID(id, extra);
				}
				var p = DetailPages[id];
                var m = (Application.Current.MainPage as MainPage);
                // Skips the push when a page of the same type is already on top, which avoids
                // stacking duplicates from repeated taps.
                if (m.Detail.Navigation.NavigationStack[m.Detail.Navigation.NavigationStack.Count-1].GetType() != p.GetType())
                {
                    await m.Detail.Navigation.PushAsync(p);

                }
            }

            // Runs for Car and general requests, including when the permission alert was dismissed
            // or the push was skipped.
            IsPresented = false;
        }
    } 
}
