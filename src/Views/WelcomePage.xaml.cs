using ElvaRa.Controls;
using ElvaRa.Models;
using ElvaRa.Services;
using ElvaRa.ViewModels;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePage : ContentPage
    {
        private MainPage RootPage => Application.Current.MainPage as MainPage;
        bool timerrunning;

        public WelcomePage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            if (!timerrunning)
            {
                // Advances the banner every 10 seconds; returning true keeps the timer repeating.
                Device.StartTimer(TimeSpan.FromSeconds(10), () =>
                {
                    CarouselNavItems.SelectedIndex = CarouselNavItems.SelectedIndex + 1;
                    return true;
                });

                timerrunning = true;
            }

            ListNavItems.ItemSelected += async (sender, e) =>
            {
                if (e.SelectedItem == null)
                {
                    return;
                }

                // Menu id 5 is ignored and its selection is left in place; every other id
                // navigates through the root page.
                var item = (int)((Models.HomeMenuItem)e.SelectedItem).Id;
                if(item == 5)
                {
                    return;
                }

                // Selection is cleared before and after the await so the same tile can be tapped
                // again and any selection made while navigating is dropped.
                ListNavItems.SelectedItem = null;
                await RootPage.NavigateFromMenu(item, true);

                ListNavItems.SelectedItem = null;
            };

            NewsList.ItemSelected += async (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    var detailPage = new NewsDetailPage
                    {
                        BindingContext = e.SelectedItem as RALVEVANNews
                    };

                    await Navigation.PushAsync(detailPage);

                    // Clearing after the push lets the same article be reopened on return.
                    NewsList.SelectedItem = null;
                }
            };

            ListEventItems.ItemSelected += async (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    var detailPage = new EventDetailPage
                    {
                        BindingContext = e.SelectedItem as RALVEVANEvent
                    };

                    await Navigation.PushAsync(detailPage);

                    // Clearing after the push lets the same event be reopened on return.
                    ListEventItems.SelectedItem = null;
                }
            };

            physicianList.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    var detailPage = e.SelectedItem as RALVEVANPhysician;

                    // A physician without a booking link is called on PPhone instead;
                    // BookButton_Clicked applies the same rule.
                    if (detailPage.HealowURL == null || detailPage.HealowURL == "")
                    {
                        Device.OpenUri(new Uri("tel:" + detailPage.PPhone));
                    }
                    else
                    {
                        // Pushes onto the root page's detail stack rather than this page's
                        // Navigation, unlike the news and event lists.
                        RootPage.Detail.Navigation.PushAsync(new WebPage(detailPage.HealowURL, "Book an Appointment"));
                    }


                    // Clearing the selection lets the same physician be tapped again.
                    physicianList.SelectedItem = null;
                }
            };
        }

        private void OpenPage(string url)
        {
            string[] urlParts = url.Split('/');

            if (urlParts.Count() == 5)
            {
                // int.Parse throws on a non-numeric segment, so Preferences.Remove below is never
                // reached in that case.
                int id = int.Parse(urlParts[3]);
                var page = RootPage.GetPageFromID(id, urlParts[4]);
                RootPage.Detail.Navigation.PushAsync(page);
            }
            else if (urlParts.Count() == 4 && urlParts[3] != null && urlParts[3] != "")
            {
                int id = int.Parse(urlParts[3]);
                var page = RootPage.GetPageFromID(id, null);
                RootPage.Detail.Navigation.PushAsync(page);
            }

            // Clearing the key after the attempt keeps the same link from opening again on the
            // next OnAppearing.
            Preferences.Remove("ToLoad");
        }

        private void StartPage()
        {
            // Requires a WelcomeViewModel as BindingContext; any other context leaves vm null.
            var vm = BindingContext as WelcomeViewModel;

            vm.Refresh.Execute(null);
        }

        protected override bool OnBackButtonPressed()
        {
            // Back opens the side menu and returning true keeps this page from being popped.
            RootPage.IsPresented = true;

            return true;
        }

        protected override void OnAppearing()
        {
            // A pending deep link is handled before the analytics event and refresh, so the target
            // page is pushed on top of this one.
            var urlParams = Preferences.Get("ToLoad", null);
            if (urlParams != null)
            {
                OpenPage(urlParams);
            }

            Analytics.TrackEvent("Welcome Page Visited");
            base.OnAppearing();
            GetWelcomeCarouselData.start_get();

            StartPage();

        }

        protected override void OnDisappearing()
        {
            timerrunning = false;

            base.OnDisappearing();
        }

        public void MoreDetails(object sender, EventArgs args)
        {
            var item = (WelcomeCarousel)((Button)sender).BindingContext;
            var pageid = (int)item.NavigationPage;

            // Banner target 9 means an external link in NavigationURL; other values are menu ids
            // for the root page.
            if ((int)pageid == 9)
            {
                Device.OpenUri(new Uri(item.NavigationURL));
            }
            else
            {
                RootPage.NavigateFromMenu((int)pageid, true);
            }
        }

        void Nav_Clicked(object sender, EventArgs e)
        {
            RootPage.IsPresented = true;
        }

        private void CarouselNavClicked_Clicked(object sender, EventArgs e)
        {
        }

        private void FacebookButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                var pageURI = new Uri("fb://page/100000000000");

                // The app link uses a page path on Android and a profile path on iOS for the same
                // id.
                if(Device.RuntimePlatform == "iOS")
                {
                    pageURI = new Uri("fb://profile/100000000000");
                }

                // Open returns false when the native app is not available, and the web page is
                // opened instead.
                if (!DependencyService.Get<ILaunchApp>().Open(pageURI.ToString()))
                {
                    pageURI = new Uri("https://www.facebook.com/RiversideHealth");
                    Device.OpenUri(pageURI);
                }
            }
            catch
            {
                Device.OpenUri(new Uri("https://www.facebook.com/RiversideHealth"));
            }
        }

        private void InstagramButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                var pageURI = new Uri("instagram://user?username=riversidehealth");
                if (!DependencyService.Get<ILaunchApp>().Open(pageURI.ToString()))
                {
                    pageURI = new Uri("https://www.instagram.com/riversidehealth/");
                    Device.OpenUri(pageURI);
                }
            }
            catch
            {
                Device.OpenUri(new Uri("https://www.instagram.com/riversidehealth/"));
            }
        }

        private void TwitterButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                var pageURI = new Uri("twitter://user?screen_name=RiversideHealth");
                if (!DependencyService.Get<ILaunchApp>().Open(pageURI.ToString()))
                {
                    pageURI = new Uri("https://twitter.com/RiversideHealth");
                    Device.OpenUri(pageURI);
                }
            }
            catch
            {
                Device.OpenUri(new Uri("https://twitter.com/RiversideHealth"));
            }
        }

        private void YouTubeButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                var pageURI = new Uri("youtube://www.youtube.com/user/riversidehealth");
                if (!DependencyService.Get<ILaunchApp>().Open(pageURI.ToString()))
                {
                    pageURI = new Uri("https://www.youtube.com/user/riversidehealth");
                    Device.OpenUri(pageURI);
                }
            }
            catch
            {
                Device.OpenUri(new Uri("https://www.youtube.com/user/riversidehealth"));
            }
        }

        private void BookButton_Clicked(object sender, EventArgs e)
        {
            var physician = (RALVEVANPhysician)((Button)sender).BindingContext;

            if (physician.HealowURL == null || physician.HealowURL == "")
            {
                Device.OpenUri(new Uri("tel:" + physician.PPhone));
            }
            else
            {
                RootPage.Detail.Navigation.PushAsync(new WebPage(physician.HealowURL, "Book an Appointment"));
            }
        }

        private async void Register_Clicked(object sender, EventArgs e)
        {
            // The event's EventURL must be an absolute URI or the Uri constructor throws.
            Device.OpenUri(new Uri(((RALVEVANEvent)((Button)sender).BindingContext).EventURL));
        }

        private void ViewAllEventsButton_Clicked(object sender, EventArgs e)
        {
            // Menu id 27 is the full event list.
            RootPage.NavigateFromMenu(27, true);
        }

        private void SeeAllProvidersButton_Clicked(object sender, EventArgs e)
        {
            // Menu id 6 is the full provider list.
            RootPage.NavigateFromMenu(6, true);
        }

        private async void Share_Clicked(object sender, EventArgs e)
        {
            await Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest
            {
                Uri = "https://mobile-app.example/",
                Title = "Riverside Health Mobile",
                Text = "I’d like to share an app with you! With Riverside Health Mobile you can book appointments online, track your loved ones surgery, see urgent care wait times, pay your bill and more. \nDownload Now "
            });
        }
    }
}
