/*
 * Tests the provider list: ordering by name, placeholder pictures, phone values, the search
 * filter, row buttons, and an empty list when offline. Search sets the search bar text on the
 * phone thread and returns the names the view model then lists, so each call shows the filter just
 * applied.
 */
using System.Linq;
using ElvaRa.Models;
using ElvaRa.ViewModels;
using ElvaRa.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ElvaRa.Tests
{
    public class ProviderTests : PhoneTest
    {
        string[] Search(ProviderPage page, string text)
        {
            Phone.Run(() => page.FindByName<SearchBar>("searchbar").Text = text);
            return ((ProviderPageViewModel)page.BindingContext).RALVEVANPhysicians.Select(p => p.PhysicianName).ToArray();
        }

        [Fact]
        public void ProvidersAreListedByNameFilteredBookedAndCalled()
        {
            var page = Open<ProviderPage>(MenuItemType.Providers);
            var physicians = ((ProviderPageViewModel)page.BindingContext).RALVEVANPhysicians;

            Assert.Equal(new[] { "Avery Stone", "Blake Rivera", "Casey Nguyen", "Devon Patel", "Emery Cole" }, physicians.Select(p => p.PhysicianName));
            // Physicians without a picture get the placeholder file name.
            Assert.Equal(new[] { "https://images.example.org/stone.jpg", "no_headshot_placeholder.jpg", "no_headshot_placeholder.jpg" }, physicians.Take(3).Select(p => p.PictureURL));
            // Phone numbers are kept as given, and a missing one stays null.
            Assert.Equal(new[] { "(555) 012-3456", "555-0134", null }, new[] { physicians[0].PPhone, physicians[2].PPhone, physicians[3].PPhone });
            // Upper-case text still matches, so the filter ignores case.
            Assert.Equal(new[] { "Casey Nguyen" }, Search(page, "OBSTET"));

            var row = Row(page.FindByName<ListView>("physicianList"), physicians[2]);
            Tap(Find<Button>(row, b => b.Text == "View My Profile"));
            Tap(Find<Button>(row, b => b.Text == "555-0134"));
            Assert.Equal(new[] { "https://doctors.example.org/nguyen", "tel:555-0134" }, Phone.OpenedLinks);
            NoCrash();
        }

        [Fact]
        public void TheFilterMatchesAddressesAnywhereButCityAndStateOnlyAsAPrefix()
        {
            var page = Open<ProviderPage>(MenuItemType.Providers);

            // Street text matches anywhere in the address. "side" finds nothing and "tx" matches
            // one state, because city and state match only from their start.
            Assert.Equal(new[] { "Avery Stone", "Casey Nguyen", "Devon Patel" }, Search(page, "STREET"));
            Assert.Equal(new[] { "Devon Patel" }, Search(page, "lakes"));
            Assert.Empty(Search(page, "side"));
            Assert.Equal(new[] { "Emery Cole" }, Search(page, "tx"));
            // An empty search restores all five.
            Assert.Equal(5, Search(page, "").Length);

            Phone.Run(() => Connectivity.NetworkAccess = NetworkAccess.None);
            // Offline, a freshly opened page lists no physicians.
            Assert.Empty(((ProviderPageViewModel)Open<ProviderPage>(MenuItemType.Providers).BindingContext).RALVEVANPhysicians);
        }
    }
}
