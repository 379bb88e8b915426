/*
 * Exercises the surgery tracker page: following a case through its form, and sharing and
 * unfollowing it from its list row. It also covers opening the form from a link, the order of form
 * validation, and the mapping of case statuses to animation files. Helpers open the tracker from
 * the menu, let its loads settle, then fill and submit the follow form. Each test therefore starts
 * from an empty followed list, where the form overlay is shown.
 */
using System.Linq;
using ElvaRa.Models;
using ElvaRa.Services;
using ElvaRa.ViewModels;
using ElvaRa.Views;
using Lottie.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ElvaRa.Tests
{
    public class SurgeryTests : PhoneTest
    {
        /// <summary>
        /// Opens the tracker from the menu and waits for its startup loads to finish before
        /// returning the page.
        /// </summary>
        SurgeryListPage OpenTracker()
        {
            var page = Open<SurgeryListPage>(MenuItemType.SurgeryTracker);
            // The page's three loads of the followed cases end before the form is used.
            Settle();
            return page;
        }

        static SurgeryListViewModel ViewModel(Page page) => (SurgeryListViewModel)page.BindingContext;

        /// <summary>
        /// Fills every field of the follow form, including the relationship picker set to "Spouse",
        /// and submits it; the name defaults mean tests need only pass the case number.
        /// </summary>
        void Follow(SurgeryListPage page, string number, string first = "Lee", string last = "Jones")
        {
            Type(page.FindByName<Entry>("txtFirstName"), first);
            Type(page.FindByName<Entry>("txtLastName"), last);
            Type(page.FindByName<Entry>("txtPhone"), "5550100777");
            Phone.Run(() => page.FindByName<Picker>("pickerType").SelectedItem = "Spouse");
            Type(page.FindByName<Entry>("txtSurgeryNumber"), number);
            Tap(page.FindByName<Button>("btnSubmit"));
        }

        [Fact]
        public void ACaseIsFollowedListedSharedAndUnfollowed()
        {
            var page = OpenTracker();
            // With nothing followed, the form overlay is expected to be shown on its own.
            Until(() => page.FindByName<ContentView>("Overlay").IsVisible, "the form");

            Follow(page, "1001");
            Until(() => ViewModel(page).SurgeryList?.Count == 1 && !page.FindByName<ContentView>("Overlay").IsVisible, "the followed case");
            var followed = ViewModel(page).SurgeryList.Single();
            Assert.Equal(("1001", "surgery - in progress - with pulse.json", "Subscribed"), (followed.CasIntID, followed.StatusAnimation, followed.SubscribedText));
            // A successful follow clears the number field for the next entry.
            Assert.Null(page.FindByName<Entry>("txtSurgeryNumber").Text);

            var row = Row(page.FindByName<ListView>("DirectoryListView"), followed);
            // The share button is the row's button with empty text; the shared link is built from
            // the case number, here 1001.
            Tap(Find<Button>(row, b => b.Text == ""));
            Assert.Equal("https://surgerytracker.example/26/1001", Share.LastRequest.Uri);
            // Tapping the row's animation asks whether to stop following; "No" keeps the case, and
            // selecting the row asks the same question again.
            Phone.Run(() => Find<AnimationView>(row).Click());
            Until(() => Phone.Alerts.Count == 1, "the question to stop following");
            Phone.Answer("No");
            Select(page.FindByName<ListView>("DirectoryListView"), followed);
            Until(() => Phone.Alerts.Count == 2, "asked again");
            Phone.Answer("Yes");
            // Once the last case is unfollowed, the form overlay returns.
            Until(() => ViewModel(page).SurgeryList?.Count == 0 && page.FindByName<ContentView>("Overlay").IsVisible, "the form again");
            NoCrash();
        }

        [Fact]
        public void ALinkToAnotherCaseOpensTheFormWithItsNumberWhileACaseIsFollowed()
        {
            var page = OpenTracker();
            Follow(page, "1006");
            Until(() => ViewModel(page).SurgeryList?.Count == 1, "the followed case");

            // The link names case 1003 while 1006 is followed; the tracker must still open the
            // form with 1003 filled in rather than only listing the followed case.
            Phone.Launch("https://surgerytracker.example/26/1003");
            var tracker = Shown<SurgeryListPage>();
            Settle();

            Assert.True(Phone.Run(() => tracker.FindByName<ContentView>("Overlay").IsVisible));
            Assert.Equal("1003", Phone.Run(() => tracker.FindByName<Entry>("txtSurgeryNumber").Text));
        }

        [Fact]
        public void TheFormNamesTheFirstMissingFieldAndAnUnknownNumber()
        {
            var page = OpenTracker();

            // Each submit lacks one field fewer than the last, so the toasts show the checks
            // running in order: surgery number, first name, then last name. The number 4242 is one
            // the server does not know.
            Tap(page.FindByName<Button>("btnSubmit"));
            Type(page.FindByName<Entry>("txtSurgeryNumber"), "1001");
            Tap(page.FindByName<Button>("btnSubmit"));
            Type(page.FindByName<Entry>("txtFirstName"), "Lee");
            Tap(page.FindByName<Button>("btnSubmit"));
            Follow(page, "4242");
            Until(() => Phone.Toasts.Count == 4, "the unknown number");

            Assert.Equal(new[]
            {
                "A Surgery Number is required to begin tracking a surgery",
                "A First Name is required to begin tracking a surgery",
                "A Last Name is required to begin tracking a surgery",
                "Couldnt find surgery number 4242. Please verify number and try again."
            }, Phone.Toasts);
        }

        [Fact]
        public void ACaseNotFollowedAsksToBeFollowedAndTheFormOpensAndCloses()
        {
            var page = OpenTracker();
            Follow(page, "1002");
            Until(() => ViewModel(page).SurgeryList?.Count == 1, "the first case");
            // Case 1003 is fetched straight from the search service so the list can be handed a
            // case that is not followed.
            var other = Phone.Run(() => GetParagonData.start_getSurgerySearch("1003")).Result.Single();

            // The answer is given before the selection, so the question about following the case
            // is met with "Yes".
            Phone.Answer("Yes");
            Select(page.FindByName<ListView>("DirectoryListView"), other);
            Until(() => ViewModel(page).SurgeryList?.Count == 2, "both cases");
            // The first toolbar item reopens the form even while cases are followed; Cancel hides
            // it again.
            Phone.Run(() => ((IMenuItemController)page.ToolbarItems[0]).Activate());
            Assert.True(page.FindByName<ContentView>("Overlay").IsVisible);
            Tap(page.FindByName<Button>("btnCancel"));
            Assert.False(page.FindByName<ContentView>("Overlay").IsVisible);
            // Refreshing must end with IsRefreshing cleared and both followed cases still listed.
            Phone.Run(() => page.FindByName<ListView>("DirectoryListView").RefreshCommand.Execute(null));
            Until(() => !ViewModel(page).IsRefreshing && ViewModel(page).SurgeryList.Count == 2, "refreshed");
            NoCrash();
        }

        [Fact]
        public void EachCaseStatusHasItsAnimation()
        {
            Phone.Launch();
            var cases = Phone.Run(() => GetParagonData.start_getTodaysSurgery()).Result;

            // Statuses with no animation of their own, such as PreOp, IntraOp and Ready, share the
            // waiting animation.
            Assert.Equal(new[]
            {
                ("In Surgery", "surgery - in progress - with pulse.json"),
                ("Waiting", "waiting.json"),
                ("Recovery", "recovery - in progress - with pulse.json"),
                ("Complete", "complete.json"),
                ("PreOp", "waiting.json"),
                ("IntraOp", "waiting.json"),
                ("Ready", "waiting.json")
            }, cases.Select(c => (c.CaseStatus, c.StatusAnimation)));
            // Case 1008's status gets no animation at all, so the value stays null.
            Assert.Null(Phone.Run(() => GetParagonData.start_getSurgerySearch("1008")).Result.Single().StatusAnimation);
        }
    }
}
