/*
 * Covers the location list, its map pins, the row and detail buttons, the wait-times page and the
 * wait-time data helper. Locations come from the seeded test server. The list order is checked
 * against identifiers and ListOrder, and the map's pins must mirror the list. Phone and directions
 * buttons must open tel: and geo: links. Wait times are joined to stored Location rows by
 * identifier, so a time whose location is not stored is dropped.
 */
using System.Linq;
using ElvaRa.Helpers;
using ElvaRa.Models;
using ElvaRa.Services;
using ElvaRa.ViewModels;
using ElvaRa.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using Location = ElvaRa.Models.Location;

namespace ElvaRa.Tests
{
    public class LocationTests : PhoneTest
    {
        [Fact]
        public void LocationsAreDownloadedListedInOrderPinnedAndOpened()
        {
            var page = Open<LocationPage>(MenuItemType.Locations);
            Until(() => ((LocationViewModel)page.BindingContext).Locations.Count == 4, "the seed's locations");
            var viewModel = (LocationViewModel)Phone.Run(() => page.BindingContext);

            Assert.Equal(new[] { "Main Hospital", "Express Care North", "Women's Center", "Express Care South" }, viewModel.Locations.Select(l => l.Name));
            // Identifiers 1, 2, 4, 3 show that the order does not follow the identifier; the last
            // entry carries ListOrder 999, so it sorts last.
            Assert.Equal(new[] { 1, 2, 4, 3 }, viewModel.Locations.Select(l => l.Identifier));
            Assert.Equal(999, viewModel.Locations.Last().ListOrder);
            // Pin labels must come in the same order as the list.
            Assert.Equal(viewModel.Locations.Select(l => l.Name), page.FindByName<Controls.BindableMap>("MyMap").Pins.Select(p => p.Label));

            var list = page.FindByName<ListView>("ListLocationItems");
            var south = viewModel.Locations.Last();
            var row = Row(list, south);
            // The number button and the untitled icon button both dial, so the link list gets the
            // same tel: entry twice.
            Tap(Find<Button>(row, b => b.Text == south.PhoneNumber));
            Tap(Find<Button>(row, b => b.Text == null));
            // Directions builds a geo: link from the URL-encoded address, with the name in
            // parentheses and mode Driving.
            Tap(Find<Button>(row, b => b.Text == "Directions"));
            Tap(Find<Button>(row, b => b.Text == "Location Details"));
            Until(() => Current is LocationDetailPage detail && detail.BindingContext == south, "the row's details");
            Assert.Equal(new[] { "tel:5550100400", "tel:5550100400", "geo:0,0?q=35%20South%20Road%2C%20Example%20Town%2C%20LA%2000504%2C%20USA(Express%20Care%20South)&mode=Driving" }, Phone.OpenedLinks);
            // Pops back to the list before selecting the first row, so the detail check sees a
            // fresh push.
            Phone.Run(() => Main.Detail.Navigation.PopAsync());
            Select(list, viewModel.Locations[0]);
            Until(() => Current is LocationDetailPage detail && detail.BindingContext == viewModel.Locations[0], "the selected row's details");
            NoCrash();
        }

        [Fact]
        public void TheDetailPageDialsBothNumbersAndGivesDirections()
        {
            // This Location is built in code, not fetched, so the detail page must work from its
            // binding context alone.
            var main = new Location { Name = "Main Hospital", Street = "100 Main Street", City = "Example City", State = "LA", Zip = "00501", PhoneNumber = "5550100000", NewPatientPhoneNumber = "5550100001" };
            Phone.Launch();
            Shown<WelcomePage>();
            var page = Phone.Run(() => new LocationDetailPage { BindingContext = main });
            Phone.Run(() => Main.Detail.Navigation.PushAsync(page));
            Shown<LocationDetailPage>();

            // Each number has a text button and an icon button, and all four taps must dial, in
            // this order.
            Tap(Find<Button>(page, b => b.Text == "5550100000"));
            Tap(page.FindByName<ImageButton>("IconImage"));
            Tap(Find<Button>(page, b => b.Text == "5550100001"));
            Tap(page.FindByName<ImageButton>("IconImage2"));
            Tap(Find<Button>(page, b => b.Text == "GET DIRECTIONS"));

            Assert.Equal(new[] { "tel:5550100000", "tel:5550100000", "tel:5550100001", "tel:5550100001" }, Phone.OpenedLinks.Take(4));
            // GET DIRECTIONS starts its geo: query with the encoded street address.
            Assert.StartsWith("geo:0,0?q=100%20Main%20Street", Phone.OpenedLinks.Last());
        }

        [Fact]
        public void WaitTimesShowEachClinicWithItsLocationOrTheOfflineNotice()
        {
            var page = Open<WaitTimesPage>(MenuItemType.WaitTimes);
            Until(() => ((WaitTimesViewModel)page.BindingContext).ExpressCareList?.Count == 2, "the wait times");
            var times = ((WaitTimesViewModel)page.BindingContext).ExpressCareList;

            // Each clinic is paired with its stored location; a wait of 0 minutes is still listed.
            Assert.Equal(new[] { ("Express Care North", 25), ("Express Care South", 0) }, times.Select(t => (t.location.Name, t.WaitMins.Value)));
            Select(page.FindByName<ListView>("ListLocationItems"), times[1]);
            Until(() => Current is LocationDetailPage detail && detail.BindingContext == times[1].location, "the clinic's details");

            // The page is offline when it reappears, so it must show the NoInternet2 notice and
            // hide the list.
            Phone.Run(() => Connectivity.NetworkAccess = NetworkAccess.None);
            Phone.Run(() => Main.Detail.Navigation.PopAsync());
            Until(() => Current == page && page.FindByName<Label>("NoInternet2").IsVisible, "the offline notice");
            Assert.False(page.FindByName<ListView>("ListLocationItems").IsVisible);
            NoCrash();
        }

        [Fact]
        public void AWaitTimeWhoseLocationIsNotStoredIsLeftOut()
        {
            // Only identifier 2 is stored, so of the server's times only the one matching it keeps
            // a location.
            Store(new Location { Identifier = 2, Name = "Express Care North" });

            // start_getWaitTimes returns a task from the phone thread; .Result then waits for it
            // to finish.
            var times = Phone.Run(() => GetLocationData.start_getWaitTimes()).Result;
            Assert.Equal(new[] { "Express Care North" }, times.Select(t => t.location.Name));
        }
    }
}
