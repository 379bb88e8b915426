/*
 * Covers the star-rating survey. Launch waits until two surveys are pending, and each rating is
 * sent from the menu's survey button. Completing the surveys lowers the count kept in preferences
 * until the button hides. A link can open the rating page directly, and a failed submission keeps
 * every survey pending.
 */
using System.Linq;
using ElvaRa.Controls;
using ElvaRa.Helpers;
using ElvaRa.Models;
using ElvaRa.ViewModels;
using ElvaRa.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ElvaRa.Tests
{
    public class SurveyTests : PhoneTest
    {
        /// <summary>
        /// Waits for the pending count to reach two, so each test starts from the same surveys.
        /// </summary>
        MenuPage Start()
        {
            Phone.Launch();
            var menu = Shown<MenuPage>();
            Until(() => Preferences.Get("SurveyCount", 0) == 2, "the pending surveys");
            return menu;
        }

        StarRatingPage Rate(MenuPage menu, int stars, string comment)
        {
            Tap(menu.FindByName<ImageButton>("btnSurvey"));
            var page = Shown<StarRatingPage>();
            // Stars are the rating bar's children in order, so a rating of n taps child n − 1; a
            // rating of 4 taps the button at index 3.
            Tap((Button)page.FindByName<CustomRatingBar>("customRatingBar").Children[stars - 1]);
            Type(page.FindByName<Editor>("txtMessage"), comment);
            Tap(page.FindByName<Button>("btnSubmit"));
            return page;
        }

        [Fact]
        public void RatingEachPendingSurveyCompletesItAndHidesTheMenuButtonAtTheEnd()
        {
            var menu = Start();
            var survey = menu.FindByName<ImageButton>("btnSurvey");
            var list = menu.FindByName<ListView>("ListViewMenu");
            // Taps the button in the first menu group's header before the survey button's
            // visibility is checked.
            Tap(Find<Button>(Row(list, HomeMenuItemGroup.All[0], list.GroupHeaderTemplate)));
            Assert.True(survey.IsVisible);

            var page = Rate(menu, 4, "Kind staff.");
            var viewModel = (StarRatingViewModel)page.BindingContext;
            // The first pending survey supplies the reason and its type; the rating is the star
            // that was tapped.
            Assert.Equal(("Doctor's Office Visit", "Clinic", 4), (viewModel.SelectedReason, viewModel.SelectedReasonType, viewModel.SelectedRating));
            Until(() => viewModel.OverlayVisible && Preferences.Get("SurveyCount", 0) == 1, "the first rating");
            Assert.True(survey.IsVisible);

            Rate(menu, 2, "Long wait.");
            Until(() => Preferences.Get("SurveyCount", 0) == 0 && !survey.IsVisible, "the menu button hidden");
            Assert.All(Phone.Run(() => new Database("RALVEVAN").GetItems<Survey>()), s => Assert.True(s.Complete));
            NoCrash();
        }

        [Fact]
        public void ALinkToASurveyNotPendingOpensTheRatingPage()
        {
            // The part of the link before the pipe becomes the selected reason.
            Phone.Launch("https://surveys.example/29/Lab Visit|Lab");

            Assert.Equal("Lab Visit", ((StarRatingViewModel)Shown<StarRatingPage>().BindingContext).SelectedReason);
            NoCrash();
        }

        [Fact]
        public void AFailedRatingIsToldAndLeavesTheSurveyPending()
        {
            var menu = Start();
            // Cutting the network only after launch lets the pending count load first and then
            // makes the submission fail.
            Phone.Run(() => Connectivity.NetworkAccess = NetworkAccess.None);

            // A null comment is allowed, and the submission is still attempted.
            Rate(menu, 5, null);
            Until(() => Phone.Toasts.Any(), "the failure toast");

            Assert.Equal(new[] { "There was an issue submitting your results. Please try again later." }, Phone.Toasts);
            Assert.Equal(2, Preferences.Get("SurveyCount", 0));
            Assert.DoesNotContain(Phone.Run(() => new Database("RALVEVAN").GetItems<Survey>()), s => s.Complete);
        }
    }
}
