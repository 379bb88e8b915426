/*
 * Exercises the welcome page: its carousel, physician, news and event lists, buttons, social
 * links, deep-link handling and slide timer. Home launches the app and waits until the carousel
 * has three slides. Back pops the detail stack to its root and waits for the home page, so each
 * step of the first test starts from home. The deep-link tests launch with a URL and check which
 * page shows, what the tracker's entry holds, and that the "ToLoad" preference is empty
 * afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ElvaRa.Models;
using ElvaRa.ViewModels;
using ElvaRa.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ElvaRa.Tests
{
    public class HomeTests : PhoneTest
    {
        /// <summary>
        /// Returns the welcome page once its view model lists three slides; the null-conditional
        /// lets the wait poll before the list exists.
        /// </summary>
        WelcomePage Home()
        {
            Phone.Launch();
            var home = Shown<WelcomePage>();
            Until(() => ((WelcomeViewModel)home.BindingContext).WelcomeCarousels?.Count == 3, "the slides");
            return home;
        }

        /// <summary>
        /// PopToRootAsync runs on the phone's thread, and the wait confirms home is current again
        /// before the next tap.
        /// </summary>
        void Back(WelcomePage home)
        {
            Phone.Run(() => Main.Detail.Navigation.PopToRootAsync());
            Until(() => Current == home, "back home");
        }

        [Fact]
        public void TheHomePagesListsAndButtonsOpenTheirPagesAndLinks()
        {
            var home = Home();
            var viewModel = (WelcomeViewModel)home.BindingContext;

            var carousel = Field<PanCardView.CarouselView>(home, "CarouselNavItems");
            // Only the selected slide's button is visible; slide 0 opens the surgery tracker,
            // while slide 1 below opens an external link instead of a page.
            Tap(Find<Button>(carousel.Content, b => b.IsVisible));
            Until(() => Current is SurgeryListPage, "the first slide's page");
            Back(home);
            Phone.Run(() => carousel.SelectedIndex = 1);
            Tap(Find<Button>(carousel.Content, b => b.IsVisible));
            Assert.Contains("https://www.example.org/heart-health", Phone.OpenedLinks);

            var physicians = Field<ListView>(home, "physicianList");
            // Selecting a physician row opens the booking web page; its URL gets the doctor and a
            // source parameter added, as the next asserts check.
            Select(physicians, viewModel.RALVEVANPhysicians.Single(p => p.PhysicianName == "Avery Stone"));
            Until(() => Current is WebPage page && page.Title == "Book an Appointment", "booking");
            Assert.Equal("https://booking.example.org/stone?doctor=stone&source=app", ((UrlWebViewSource)Current.FindByName<WebView>("WebContainer").Source).Url);
            Back(home);
            // The row's call button opens a tel: link with the number exactly as displayed.
            Tap(Find<Button>(Row(physicians, viewModel.RALVEVANPhysicians.Single(p => p.PhysicianName == "Blake Rivera"))));
            Assert.Contains("tel:(555) 019-9887", Phone.OpenedLinks);

            Select(Field<ListView>(home, "NewsList"), viewModel.RALVEVANNews[0]);
            Until(() => Current is NewsDetailPage page && page.BindingContext == viewModel.RALVEVANNews[0], "the article");
            Back(home);
            Select(Field<ListView>(home, "ListEventItems"), viewModel.RALVEVANEvents[0]);
            Until(() => Current is EventDetailPage page && page.BindingContext == viewModel.RALVEVANEvents[0], "the event");
            Back(home);

            // The two image buttons push the full events and providers pages; each is checked from
            // home.
            Tap(Field<ImageButton>(home, "ViewAllEventsButton"));
            Until(() => Current is EventsPage, "all events");
            Back(home);
            Tap(Field<ImageButton>(home, "SeeAllProvidersButton"));
            Until(() => Current is ProviderPage, "all providers");
            NoCrash();
        }

        [Fact]
        public void SocialButtonsLaunchTheirAppOrOpenTheWebPage()
        {
            // Marking one social app as installed makes its button launch the app through its own
            // URI, while the other button opens a web page.
            Phone.InstalledApps.Add("instagram");
            var home = Home();
            // Finds a social button by its image file name; a button with no image source casts to
            // null and is skipped.
            ImageButton Social(string icon) => Find<ImageButton>(home, b => ((FileImageSource)b.Source)?.File == icon);

            Tap(Social("f_logo_RGB_grey_58.png"));
            Tap(Social("glyph_logo_May2016_grey_58.png"));
            Tap(Social("share_icon.png"));

            Assert.Contains("https://www.facebook.com/RiversideHealth", Phone.OpenedLinks);
            // Only the installed app appears among launches.
            Assert.Equal(new[] { "instagram://user/?username=riversidehealth" }, Phone.Launches);
            // The share button hands the app's link to the Xamarin.Essentials share request.
            Assert.Equal("https://mobile-app.example/", Share.LastRequest.Uri);
            // On the home page the back press is handled (it returns true) and opens the menu
            // instead of leaving the app.
            Assert.True(Phone.Run(() => home.SendBackButtonPressed()));
            Assert.True(Main.IsPresented);
        }

        [Fact]
        public void ASharedSurgeryLinkOpensTheTrackerOnItsCase()
        {
            // A tracker link with a numeric page segment and a case number opens the tracker with
            // the case filled in.
            Phone.Launch("https://surgerytracker.example/26/1001");
            var tracker = Shown<SurgeryListPage>();

            Assert.Equal("1001", Phone.Run(() => tracker.FindByName<Entry>("txtSurgeryNumber").Text));
            // The link is used up: "ToLoad" is cleared, so it cannot reopen on a later start.
            Assert.Null(Preferences.Get("ToLoad", null));
            // The tracker is pushed over the welcome page, which stays at the root of the stack.
            Assert.IsType<WelcomePage>(Phone.Run(() => Main.Detail.Navigation.NavigationStack[0]));
        }

        [Fact]
        public void ALinkWithoutAPageNumberOpensNothingOnce()
        {
            // This link has no numeric page segment, so it is ignored: home stays current and
            // "ToLoad" is left empty.
            Phone.Launch("https://surgerytracker.example/tracker/1001");
            var home = Shown<WelcomePage>();

            Assert.Null(Preferences.Get("ToLoad", null));
            Assert.Same(home, Current);
            NoCrash();
        }

        [Fact]
        public void TheSlidesAdvanceOnlyWhileTheHomePageIsShown()
        {
            var home = Home();
            var carousel = Field<PanCardView.CarouselView>(home, "CarouselNavItems");
            // Leaving the home page must pause the slide timer.
            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.Locations));
            Shown<LocationPage>();
            var slide = Phone.Run(() => carousel.SelectedIndex);

            // Eleven seconds with no change shows the timer paused while away; after returning
            // home, the wait below allows twelve seconds for the next slide.
            Thread.Sleep(11000);
            Assert.Equal(slide, Phone.Run(() => carousel.SelectedIndex));
            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.Welcome));
            Assert.True(Phone.WaitFor(() => carousel.SelectedIndex != slide, 12), "the next slide");
        }
    }
}
