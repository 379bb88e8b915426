/*
 * Tests the side menu, the home tiles and Main's navigation rules. TapHeader taps a group's header
 * button, which it finds through the list's GroupHeaderTemplate. Group reads the live group from
 * the list's ItemsSource on the phone thread, and its item count shows whether the section is
 * expanded. The tests cover header pages, section entries replacing the stack root, expand and
 * collapse, home tiles pushing onto the home stack, the portal question, location permission,
 * de-duplicated pushes, and edge cases of NavigateFromMenu and GetPageFromID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRa.Models;
using ElvaRa.Views;
using Xamarin.Forms;
using Xunit;

namespace ElvaRa.Tests
{
    public class MenuTests : PhoneTest
    {
        void TapHeader(MenuPage menu, string name)
        {
            var list = menu.FindByName<ListView>("ListViewMenu");
            Tap(Find<Button>(Row(list, Group(menu, name), list.GroupHeaderTemplate)));
        }

        HomeMenuItemGroup Group(MenuPage menu, string name)
        {
            return Phone.Run(() => menu.FindByName<ListView>("ListViewMenu").ItemsSource.Cast<HomeMenuItemGroup>().Single(g => g.Name == name));
        }

        [Fact]
        public void EveryMenuEntryOpensItsPage()
        {
            // Granting location in advance lets Find My Car open without asking.
            Phone.GrantedPermissions.Add("location");
            Phone.Launch();
            var menu = Shown<MenuPage>();
            Shown<WelcomePage>();
            var list = menu.FindByName<ListView>("ListViewMenu");

            var headers = new Dictionary<string, Type>
            {
                ["Pay My Bill"] = typeof(WebPage),
                ["Surgery Tracker"] = typeof(SurgeryListPage),
                ["Locations"] = typeof(LocationPage),
                ["Feedback"] = typeof(FeedbackPage),
                ["Home"] = typeof(WelcomePage)
            };
            foreach (var header in headers)
            {
                TapHeader(menu, header.Key);
                // A header opens its page and closes the menu, so IsPresented must be false.
                Until(() => Current.GetType() == header.Value && !Main.IsPresented, header.Key);
            }

            var entries = new Dictionary<string, (string Section, Type Page, string Title)>
            {
                ["Book an Appointment"] = ("Manage Your Care", typeof(WebPage), "Book an Appointment"),
                ["My Medications"] = ("Manage Your Care", typeof(MyPrescriptionsPage), "My Medications"),
                ["My Allergies"] = ("Manage Your Care", typeof(MyAllergiesPage), "My Allergies"),
                ["Find My Car"] = ("Getting Around", typeof(MyCarPage), "Find My Car"),
                ["Careers"] = ("Employee Central", typeof(WebPage), "Careers"),
                ["Password Reset"] = ("Employee Central", typeof(WebPage), "Reset Password"),
                ["Account Unlock"] = ("Employee Central", typeof(WebPage), "Unlock Account"),
                ["Change Password"] = ("Employee Central", typeof(WebPage), "Account"),
                ["Corporate Directory"] = ("Employee Central", typeof(CorporateDir), "Directory")
            };
            foreach (var entry in entries)
            {
                // Expands the section only when it is collapsed, because tapping an expanded
                // header would collapse it.
                if (!Group(menu, entry.Value.Section).Any())
                    TapHeader(menu, entry.Value.Section);
                var item = Group(menu, entry.Value.Section).Single(i => i.Title == entry.Key);
                Select(list, item);
                // An entry replaces the detail stack's root. The title can differ from the entry
                // text: "Password Reset" opens a page titled "Reset Password".
                Until(() => Main.Detail.Navigation.NavigationStack[0] is Page page && page.GetType() == entry.Value.Page && page.Title == entry.Value.Title, entry.Key);
                // The selection is cleared after navigating, so the same entry can be picked
                // again.
                Assert.Null(list.SelectedItem);
            }

            // The settings button is the last image button in the layout that holds btnSurvey.
            Tap(((StackLayout)menu.FindByName<ImageButton>("btnSurvey").Parent).Children.OfType<ImageButton>().Last());
            Until(() => Current is SettingsPage, "Settings");
            NoCrash();
        }
        [Fact]
        public void ASectionExpandsAndCollapsesOnItsHeader()
        {
            Phone.Launch();
            var menu = Shown<MenuPage>();
            // The starting state is not fixed, so the expected counts flip with it; an expanded
            // section lists five entries.
            var expanded = Group(menu, "Employee Central").Any();

            TapHeader(menu, "Employee Central");
            Assert.Equal(expanded ? 0 : 5, Group(menu, "Employee Central").Count);
            TapHeader(menu, "Employee Central");
            Assert.Equal(expanded ? 5 : 0, Group(menu, "Employee Central").Count);
            // Two taps restore the starting state; the "less" icon marks an expanded section.
            Assert.Equal(expanded ? "baseline_expand_less_white_24dp.png" : "baseline_expand_more_white_24dp.png", Group(menu, "Employee Central").StateIcon);
        }

        [Fact]
        public void EveryHomeTileOpensItsPageOnTheHomeStack()
        {
            // This answer to the portal tile's question sends it to the about page.
            Phone.Answers.Enqueue("I don’t have a portal account.");
            Phone.Launch();
            var home = Shown<WelcomePage>();
            var tiles = Field<ListView>(home, "ListNavItems");
            // Pages are listed in tile order, and Zip pairs each tile with its page.
            var expected = new[] { typeof(ProviderPage), typeof(WaitTimesPage), typeof(WebPage), typeof(MyPrescriptionsPage), typeof(LocationPage), typeof(MyHealthProfileAboutPage) };

            foreach (var (tile, page) in ((IEnumerable<HomeMenuItem>)tiles.ItemsSource).Zip(expected))
            {
                Select(tiles, tile);
                Until(() => Current.GetType() == page, tile.Title);
                // A tile pushes onto the home stack, so home stays at its root.
                Assert.Same(home, Phone.Run(() => Main.Detail.Navigation.NavigationStack[0]));
                Phone.Run(() => Main.Detail.Navigation.PopAsync());
                Until(() => Current == home, "back home");
            }
            NoCrash();
        }

        [Fact]
        public void ThePortalTileLaunchesThePortalAppOrItsStorePage()
        {
            // Queued answers are used in order over three portal opens: the first launches the
            // installed app, the second opens the store page of an app that is not installed, and
            // the third cancels.
            Phone.InstalledApps.Add("com.ecw.healow");
            Phone.Answers.Enqueue("My Health Profile");
            Phone.Answers.Enqueue("Healow Mom");
            Phone.Answers.Enqueue("Cancel");
            Phone.Launch();
            var home = Shown<WelcomePage>();

            // Each call shows one alert, and the wait counts it before the next call, so each
            // answer meets its own question.
            for (var i = 0; i < 3; i++)
            {
                Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.Portal, true));
                Until(() => Phone.Alerts.Count == i + 1, "the portal question");
            }
            Until(() => Phone.OpenedLinks.Contains("market://details?id=com.ecw.healowmom"), "Healow Mom's store page");
            Assert.Equal(new[] { "com.ecw.healow" }, Phone.Launches);
            Assert.Same(home, Current);
        }

        [Fact]
        public void TheAboutPageLeftOnOneStackOpensOnAnother()
        {
            Phone.Answers.Enqueue("I don’t have a portal account.");
            Phone.Answers.Enqueue("I don’t have a portal account.");
            Phone.Launch();
            Shown<WelcomePage>();

            // The about page opened on the home stack must open again from the Locations stack.
            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.Portal));
            Until(() => Current is MyHealthProfileAboutPage, "the about page on the home stack");
            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.Locations));
            Until(() => Current is LocationPage, "locations");
            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.Portal));
            Until(() => Current is MyHealthProfileAboutPage, "the about page on the locations stack");
        }

        [Fact]
        public void FindMyCarAsksForLocationPermissionUntilItIsGranted()
        {
            // Permission is granted when requested. The first attempt answers the alert, which
            // triggers the request but stays home; the second opens the page with no further
            // alert.
            Phone.GrantOnRequest = true;
            Phone.Answers.Enqueue("Turn on Location");
            Phone.Launch();
            Shown<WelcomePage>();

            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.Car));
            Until(() => Phone.GrantedPermissions.Contains("location"), "the permission request");
            Assert.IsType<WelcomePage>(Current);
            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.Car));
            Until(() => Current is MyCarPage, "Find My Car");
            Assert.Single(Phone.Alerts);
        }

        [Fact]
        public void ADetailPageOfTheTypeOnTopIsNotPushedAgain()
        {
            Phone.Launch();
            Shown<WelcomePage>();

            // With true, a page of the same type already on top is not pushed again, so the stack
            // stays at two.
            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.Events, true));
            Until(() => Current is EventsPage, "events");
            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.Events, true));
            Assert.Equal(2, Phone.Run(() => Main.Detail.Navigation.NavigationStack.Count));
        }

        [Fact]
        public void MenuIdsFiveAndUnknownAndExtrasFollowTheirRules()
        {
            Phone.Launch();
            var home = Shown<WelcomePage>();
            var tiles = Field<ListView>(home, "ListNavItems");
            // A Section item does no navigation, and its selection is not cleared.
            var section = new HomeMenuItem { Id = MenuItemType.Section, Title = "Section" };

            Select(tiles, section);
            Assert.Same(section, tiles.SelectedItem);
            // An unknown id 99 falls back to the welcome page.
            Assert.IsType<WelcomePage>(Phone.Run(() => Main.GetPageFromID(99, null)));
            Assert.Equal("https://calllog.sample-hospital.example/staging", Phone.Run(() => ((UrlWebViewSource)Main.GetPageFromID((int)MenuItemType.CallLog, null).FindByName<WebView>("WebContainer").Source).Url));
            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.Providers));
            Until(() => Current is ProviderPage, "providers");
            // Opening Providers again reuses the same Detail.
            var cached = Main.Detail;
            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.Providers));
            Assert.Same(cached, Main.Detail);
            // A tracker opened with a case number gets a new Detail for each case.
            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.SurgeryTracker, false, "1001"));
            Until(() => Current is SurgeryListPage, "the tracker");
            var first = Main.Detail;
            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.SurgeryTracker, false, "1002"));
            Until(() => Main.Detail != first, "a fresh tracker");

            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.Welcome));
            // On the home stack, the tracker must show the newer case after the older one was
            // popped.
            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.SurgeryTracker, true, "1003"));
            Until(() => Current is SurgeryListPage, "the tracker on the home stack");
            Phone.Run(() => Main.Detail.Navigation.PopAsync());
            Until(() => Current == home, "back home");
            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.SurgeryTracker, true, "1004"));
            Until(() => Current is SurgeryListPage tracker && tracker.FindByName<Entry>("txtSurgeryNumber").Text == "1004", "the tracker on the second case");
        }
    }
}
