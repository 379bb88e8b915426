/*
 * Checks what a fresh launch shows: the menu's groups and the home page's slides, events, news and
 * physicians loaded from the server seed. It also checks that the same slides are saved in the
 * local database and that the pending-survey count is kept in preferences. Offline, the page must
 * fall back to one built-in slide and empty sections.
 */
using System;
using System.Linq;
using ElvaRa.Helpers;
using ElvaRa.Models;
using ElvaRa.ViewModels;
using ElvaRa.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ElvaRa.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void LaunchShowsTheMenuAndTheHomePageFilledFromTheServer()
        {
            Phone.Launch();
            Shown<MainPage>();
            var menu = Shown<MenuPage>();
            var home = Shown<WelcomePage>();
            var viewModel = (WelcomeViewModel)home.BindingContext;

            var groups = Phone.Run(() => menu.FindByName<ListView>("ListViewMenu").ItemsSource.Cast<HomeMenuItemGroup>().Select(g => g.Name).ToList());
            Assert.Equal(new[] { "Home", "Pay My Bill", "Surgery Tracker", "Manage Your Care", "Getting Around", "Locations", "Employee Central", "Feedback" }, groups);
            // Slides load asynchronously, so the test waits for them before it reads the view
            // model's other lists.
            Until(() => viewModel.WelcomeCarousels?.Count == 3, "the seed's slides");
            Assert.Equal(3, Phone.Run(() => new Database("RALVEVAN").GetItems<WelcomeCarousel>().Count));
            Assert.Equal(6, viewModel.menuItems.Count);
            Assert.Equal(3, viewModel.RALVEVANEvents.Count);
            // Only events starting today or later may be shown.
            Assert.All(viewModel.RALVEVANEvents, e => Assert.True(e.StartDate >= DateTime.Today));
            Assert.Equal(5, viewModel.RALVEVANNews.Count);
            // Names are sorted before comparing, so the order the server returns them in does not
            // matter.
            Assert.Equal(new[] { "Avery Stone", "Blake Rivera", "Casey Nguyen" }, viewModel.RALVEVANPhysicians.Select(p => p.PhysicianName).OrderBy(n => n));
            Assert.True(viewModel.hasEvents && viewModel.hasNews && viewModel.hasPhysicians);
            // The preference count must match the incomplete surveys stored locally, which the
            // next line checks.
            Until(() => Preferences.Get("SurveyCount", 0) == 2, "the pending surveys' count");
            Assert.Equal(2, Phone.Run(() => new Database("RALVEVAN").GetItems<Survey>().Count(s => !s.Complete)));
            NoCrash();
        }

        [Fact]
        public void OfflineTheHomePageShowsItsFallbacks()
        {
            // Network access is cut before launch so the very first load already sees no
            // connection.
            Phone.Run(() => Connectivity.NetworkAccess = NetworkAccess.None);
            Phone.Launch();
            var viewModel = (WelcomeViewModel)Shown<WelcomePage>().BindingContext;

            var slide = Assert.Single(viewModel.WelcomeCarousels);
            Assert.Equal("OfflineSlide.jpg", slide.ImageURL);
            Assert.False(viewModel.hasEvents || viewModel.hasNews || viewModel.hasPhysicians);
            NoCrash();
        }

        [Fact]
        public void SlidesKeepNullWordsFromTheServerAsNoValue()
        {
            Phone.Launch();
            var viewModel = (WelcomeViewModel)Shown<WelcomePage>().BindingContext;
            Until(() => viewModel.WelcomeCarousels?.Count == 3, "the seed's slides");

            // The slide that links to navigation page 19 must hold null for its button text and
            // URL rather than any text.
            var careers = viewModel.WelcomeCarousels.Single(s => s.NavigationPage == 19);
            Assert.Null(careers.ButtonText);
            Assert.Null(careers.NavigationURL);
        }
    }
}
