/*
 * Tests the parked-car spot. Saving stores the phone's location in Preferences and drops a pin,
 * and reopening the page shows the saved spot. The tests also cover the navigation link, removing
 * the spot, and the cases where saving does nothing. Each test controls the phone's fix by setting
 * Geolocation.CurrentLocation and IsEnabled inside Phone.Run before it presses buttons.
 */
using System.Linq;
using ElvaRa.Controls;
using ElvaRa.Models;
using ElvaRa.ViewModels;
using ElvaRa.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using Location = Xamarin.Essentials.Location;

namespace ElvaRa.Tests
{
    public class CarTests : PhoneTest
    {
        MyCarPage OpenWithPermission()
        {
            // Location permission is granted before every open, so the tests reach the map itself.
            Phone.GrantedPermissions.Add("location");
            return Open<MyCarPage>(MenuItemType.Car);
        }

        /// <summary>
        /// The icon buttons have no text, so they are found by the file name of their image.
        /// </summary>
        void Press(MyCarPage page, string icon) => Tap(Find<ImageButton>(page, b => ((FileImageSource)b.Source).File == icon));

        [Fact]
        public void TheCarsSpotIsSavedShownAfterARestartNavigatedToAndRemoved()
        {
            Phone.Run(() => Geolocation.CurrentLocation = new Location(30.45, -91.18));
            var page = OpenWithPermission();
            var map = page.FindByName<BindableMap>("MyMap");
            // On opening, the map is centred on the phone's current location.
            Until(() => map.VisibleRegion?.Center.Latitude == 30.45, "centred on the phone");

            Press(page, "add_location.png");
            Until(() => map.Pins.Count == 1, "the car's pin");
            Assert.Equal("Your Car", map.Pins[0].Label);
            Assert.Equal(30.45, Preferences.Get("ParkLatitude", 0.0));

            // The phone moves before reopening. The pin must still be at the saved spot, not at
            // the new location.
            Phone.Run(() => Geolocation.CurrentLocation = new Location(30.40, -91.10));
            page = OpenWithPermission();
            map = page.FindByName<BindableMap>("MyMap");
            Assert.True(((MyCarViewModel)page.BindingContext).isSaved);
            Assert.Equal((30.45, -91.18), (map.Pins.Single().Position.Latitude, map.Pins.Single().Position.Longitude));
            Tap(Find<Button>(page, b => b.Text == "Navigate to My Car"));
            Assert.Equal("geo:30.45,-91.18?q=Your%20Car&mode=Default", Phone.OpenedLinks.Last());

            // Removing the spot clears the pin, centres the map back on the phone's current
            // location, and leaves ParkLatitude unset, so Get returns the default.
            Press(page, "delete.png");
            Until(() => map.Pins.Count == 0 && map.VisibleRegion.Center.Latitude == 30.40, "the spot removed");
            Assert.Equal(-1.0, Preferences.Get("ParkLatitude", -1.0));
            NoCrash();
        }

        [Fact]
        public void WithoutAFixOrWithLocationOffSavingChangesNothingAndTheDefaultSpotCountsAsNoneSaved()
        {
            // A spot stored with these coordinates counts as none saved, and opening the page
            // clears it, as the next two assertions show.
            Preferences.Set("ParkLatitude", 30.393710);
            Preferences.Set("ParkLongitude", -91.094789);
            Phone.Run(() => Geolocation.IsEnabled = false);
            var page = OpenWithPermission();
            var viewModel = (MyCarViewModel)page.BindingContext;
            Assert.False(viewModel.isSaved);
            Assert.Equal(-1.0, Preferences.Get("ParkLatitude", -1.0));

            // The first press runs with location off. The second runs with location on but no
            // CurrentLocation set. Neither one saves a spot or a pin.
            Press(page, "add_location.png");
            Phone.Run(() => Geolocation.IsEnabled = true);
            Press(page, "add_location.png");
            Assert.False(Phone.Run(() => viewModel.isSaved));
            Assert.Empty(page.FindByName<BindableMap>("MyMap").Pins);
            NoCrash();
        }
    }
}
