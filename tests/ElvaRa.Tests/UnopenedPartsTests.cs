/*
 * Tests screens and helpers reached outside the normal menu. These are the employee self-service
 * page's three web links, the filter store's rules for add, update, delete and lookup, and the
 * pinch-to-zoom container's scaling and its limits. Pages are built directly through Phone.Run
 * instead of being opened by navigation.
 */
using System.Linq;
using ElvaRa.Models;
using ElvaRa.Services;
using ElvaRa.Views;
using Xamarin.Forms;
using Xunit;

namespace ElvaRa.Tests
{
    public class UnopenedPartsTests : PhoneTest
    {
        [Fact]
        public void EmployeeSelfServiceOpensItsThreeWebPages()
        {
            Phone.Launch();
            var page = Phone.Run(() => new EmployeeSelfServicePage());
            var navigation = Phone.Run(() => new NavigationPage(page));

            // Select is deferred, so the buttons are tapped only when Assert.Equal enumerates the
            // results. Each tap pushes one WebPage, whose title and URL are read before it is
            // popped.
            var opened = ((StackLayout)page.Content).Descendants().OfType<Button>().ToList().Select(button =>
            {
                Tap(button);
                var web = (WebPage)navigation.CurrentPage;
                Phone.Run(() => navigation.PopAsync());
                return (web.Title, ((UrlWebViewSource)web.FindByName<WebView>("WebContainer").Source).Url);
            });

            Assert.Equal(new[]
            {
                ("Reset Password", "https://selfservice.hospital.example/m/mReset"),
                ("Unlock Account", "https://selfservice.hospital.example/m/mUnlock"),
                ("Account", "https://selfservice.hospital.example/m/mAuthorization.do?isMobile=true")
            }, opened);
        }

        [Fact]
        public void FiltersAreAddedUpdatedToTheEndDeletedAndFound()
        {
            var store = new FiltersDataStore();
            var filters = store.GetObjectsAsync().Result.ToList();
            var first = filters[0];

            // Updating an existing filter moves it to the end, and updating an unknown ID adds it.
            // With one more filter added and one deleted, the count ends one above the start (n +
            // 2 − 1).
            store.UpdateObjectAsync(new Filter { ID = first.ID, Name = "All Units", Type = "Unit" }).Wait();
            store.UpdateObjectAsync(new Filter { ID = "new", Name = "Added by update", Type = "Unit" }).Wait();
            store.AddObjectAsync(new Filter { ID = "added", Name = "Added", Type = "Unit" }).Wait();
            store.DeleteObjectAsync(filters[1].ID).Wait();

            var now = store.GetObjectsAsync().Result.ToList();
            Assert.Equal(new[] { "All Units", "Added by update", "Added" }, now.Skip(now.Count - 3).Select(f => f.Name));
            Assert.Equal(filters.Count + 1, now.Count);
            // Looking up a deleted filter returns null rather than failing.
            Assert.Null(store.GetObjectAsync(filters[1].ID).Result);
            // A filter added through AddObjectAsync carries this switch colour.
            Assert.Equal(Color.FromHex("#10b6ff"), store.GetObjectAsync("added").Result.switchColor);
        }

        [Fact]
        public void PinchingZoomsTheContentWithinItsBounds()
        {
            var content = new BoxView();
            var container = Phone.Run(() => new PinchToZoomContainer { Content = content });
            var pinch = (IPinchGestureController)container.GestureRecognizers.OfType<PinchGestureRecognizer>().Single();
            Phone.Run(() =>
            {
                // Both views are laid out at 200 by 100 so the translation has sizes to work from.
                container.Layout(new Rectangle(0, 0, 200, 100));
                content.Layout(new Rectangle(0, 0, 200, 100));
                pinch.SendPinchStarted(container, new Point(0.9, 0.9));
                pinch.SendPinch(container, 1, new Point(0.9, 0.9));
                pinch.SendPinch(container, 2, new Point(0.9, 0.9));
                pinch.SendPinchEnded(container);
            });

            // The scale goes 1 + (1 − 1) + (2 − 1) = 2. The expected shift is (scale − 1) × size ×
            // origin: 1 × 200 × 0.9 = 180 and 1 × 100 × 0.9 = 90, both negative.
            Assert.Equal(2, content.Scale);
            Assert.Equal((-180, -90), (content.TranslationX, content.TranslationY));

            Phone.Run(() =>
            {
                pinch.SendPinchStarted(container, new Point(0.5, 0.5));
                // Pinching down to 0.1 must clamp the scale back to 1 and clear the translation.
                pinch.SendPinch(container, 0.1, new Point(0.5, 0.5));
            });
            Assert.Equal((1, 0, 0), (content.Scale, content.TranslationX, content.TranslationY));

            // A new container's first pinch counts from the content's natural scale.
            var fresh = Phone.Run(() => new PinchToZoomContainer { Content = new BoxView() });
            var first = (IPinchGestureController)fresh.GestureRecognizers.OfType<PinchGestureRecognizer>().Single();
            Phone.Run(() =>
            {
                first.SendPinchStarted(fresh, new Point(0, 0));
                first.SendPinch(fresh, 1.2, new Point(0, 0));
                first.SendPinch(fresh, 1.25, new Point(0, 0));
            });
            // Each pinch adds its change from 1 to the running scale: 1 + 0.2 + 0.25 = 1.45,
            // compared to nine decimal places.
            Assert.Equal(1.45, fresh.Content.Scale, 9);
        }
    }
}
