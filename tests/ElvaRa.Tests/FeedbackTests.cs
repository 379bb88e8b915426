/*
 * Drives the feedback page through a simulated phone and checks both what it posts to the test API
 * and what it shows. The first test signs in, so the form hides the fields that the stored profile
 * fills. It then submits a bug report and checks the posted fields, the AppCenter install id, the
 * overlay's store link, and that leaving the page clears the form. The second test stores a
 * profile with an empty email. It expects one toast for a blank field and another for a post made
 * with no network, while the count of posted feedback never changes.
 */
using System.Linq;
using ElvaRa.Controls;
using ElvaRa.Helpers;
using ElvaRa.Models;
using ElvaRa.Server;
using ElvaRa.ViewModels;
using ElvaRa.Views;
using Microsoft.AppCenter;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ElvaRa.Tests
{
    public class FeedbackTests : PhoneTest
    {
        [Fact]
        public void FeedbackFromASignedInPatientIsPostedAndThanked()
        {
            Phone.Launch();
            SignIn("pat.jones@example.org", "Heart#2024");
            // Waits until sign-in has stored exactly one Profile row in the "RALVEVAN" database;
            // opening the form before then would not see the profile, so the email frame would
            // still show.
            Until(() => Phone.Run(() => new Database("RALVEVAN").GetItems<Profile>()).Count == 1, "the profile");
            var page = Open<FeedbackPage>(MenuItemType.Feedback);
            // A profile that holds an email hides the email frame; the posted email is then taken
            // from the profile, as the assert below shows.
            Assert.False(page.FindByName<Frame>("frameEmail").IsVisible);

            // Index 2 of the topic picker must post as the "Report a bug" topic.
            Phone.Run(() => page.FindByName<Picker>("pickerType").SelectedIndex = 2);
            Type(page.FindByName<Editor>("txtMessage"), "The map froze.");
            Tap(page.FindByName<Button>("btnSubmit"));
            Until(() => page.FindByName<MaterialFrame>("Overlay").IsVisible, "the thank-you overlay");
            // The submission is the last entry the test API received; each field is read by key
            // and cast to string before comparing.
            var posted = Api.Feedback.Last();
            Assert.Equal(("Pat", "pat.jones@example.org", "Report a bug", "Android"), ((string)posted["FirstName"], (string)posted["Email"], (string)posted["Topic"], (string)posted["DeviceType"]));
            // DeviceID must equal the AppCenter install id as text, so the page and the test read
            // the same id.
            Assert.Equal(AppCenter.GetInstallIdAsync().Result.ToString(), (string)posted["DeviceID"]);

            // The overlay holds a single image button, and it opens the app's store page.
            Tap(Find<ImageButton>(page.FindByName<MaterialFrame>("Overlay")));
            Assert.Equal("market://details?id=ElvaRa", Phone.OpenedLinks.Last());
            // Moving to the welcome page is what resets the form; the next line polls because the
            // reset does not happen at once.
            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.Welcome));
            Until(() => page.FindByName<Editor>("txtMessage").Text == null && !page.FindByName<MaterialFrame>("Overlay").IsVisible, "the form cleared");
            Assert.Null(page.FindByName<Picker>("pickerType").SelectedItem);
            NoCrash();
        }

        [Fact]
        public void AnyMissingFieldOrAFailedPostIsToldAndNothingIsSent()
        {
            // Both names are present but the email is empty, so only the email frame should show,
            // as the next assert checks.
            Store(new Profile { fst_nm = "Ana", lst_nm = "Ruiz", e_mail_adr = "" });
            var page = Open<FeedbackPage>(MenuItemType.Feedback);
            Assert.Equal((false, false, true), (page.FindByName<Frame>("frameFirstName").IsVisible, page.FindByName<Frame>("frameLastName").IsVisible, page.FindByName<Frame>("frameEmail").IsVisible));
            // The count is taken before either submit, so the final assert proves that neither the
            // invalid tap nor the offline tap posted anything.
            var sent = Api.Feedback.Count;
            Type(page.FindByName<Entry>("txtFirstName"), "Ana");
            Type(page.FindByName<Entry>("txtLastName"), "Ruiz");
            // An email of only spaces counts as missing, so the first tap must give the "fill out
            // all fields" toast.
            Type(page.FindByName<Entry>("txtEmail"), "   ");
            Phone.Run(() => page.FindByName<Picker>("pickerType").SelectedIndex = 0);
            Type(page.FindByName<Editor>("txtMessage"), "More events, please.");

            Tap(page.FindByName<Button>("btnSubmit"));
            Type(page.FindByName<Entry>("txtEmail"), "ana@example.org");
            // With network access set to none, the second tap passes validation but the post
            // fails, which gives the second toast.
            Phone.Run(() => Connectivity.NetworkAccess = NetworkAccess.None);
            Tap(page.FindByName<Button>("btnSubmit"));
            // Two toasts, one per tap, in the order the taps were made.
            Until(() => Phone.Toasts.Count == 2, "the failed post");

            Assert.Equal(new[] { "Please fill out all fields before submitting", "There was an issue processing your request. Please try again later." }, Phone.Toasts);
            Assert.Equal(sent, Api.Feedback.Count);
            // The overlay only appears after a successful post, so it stays hidden here.
            Assert.False(page.FindByName<MaterialFrame>("Overlay").IsVisible);
        }
    }
}
