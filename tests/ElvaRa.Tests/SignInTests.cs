/*
 * Drives sign-in end to end on the simulated phone: each test launches, enters credentials or
 * scans, then waits on what the user would see and what the app keeps. That includes the stored
 * access token, the local profile and the secure-storage entries. Toasts are checked as recorded
 * lists, so their order and count are part of each expectation.
 */
using System.Linq;
using ElvaRa.Helpers;
using ElvaRa.Models;
using ElvaRa.Views;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ElvaRa.Tests
{
    public class SignInTests : PhoneTest
    {
        [Fact]
        public void SigningInKeepsTheTokenLoadsTheProfileAndShowsTheMainPage()
        {
            Phone.Launch();
            // A wrong password must leave no token behind, so the later success is known to come
            // from the right credentials alone.
            SignIn("pat.jones@example.org", "wrong");
            Until(() => Phone.Toasts.Contains("LogIn Failed"), "the failure toast");
            Assert.Null(Token);

            SignIn("pat.jones@example.org", "Heart#2024");
            Until(() => Top is MainPage && Token != null, "the main page");
            // The profile is read back from the local database, so this shows that sign-in also
            // stores the fetched profile and does not only navigate.
            Until(() => Phone.Run(() => new Database("RALVEVAN").GetItems<Profile>()).Any(p => p.lst_nm == "Jones"), "the profile");

            // Sign-out is called directly with a null sender and null arguments; the access token
            // must then be removed.
            Phone.Run(() => Shown<MenuPage>().SignOutAsync(null, null));
            Until(() => Token == null, "the token dropped");
            NoCrash();
        }

        [Fact]
        public void AProfileCallWithoutAValidTokenReturnsToSignIn()
        {
            Phone.Launch();
            // No token exists after a fresh launch, so opening the profile must bounce to sign-in
            // with only the expired-session toast.
            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.MyProfile));
            Until(() => Top is SignInPage, "sign-in without a token");
            Assert.Equal(new[] { Expired }, Phone.Toasts);

            Phone.Launch();
            // A token the server does not recognise must be treated like a missing one.
            Phone.Run(() => Application.Current.Properties["access_token"] = "unknown");
            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.MyProfile));
            Until(() => Top is SignInPage && Phone.Toasts.Count == 2, "sign-in with an unknown token");
        }

        [Fact]
        public void FingerprintEnrolmentLetsTheNextSignInBeAScan()
        {
            CrossFingerprint.Current.Availability = FingerprintAvailability.Available;
            // The queued "Yes" answers the enrolment question that follows a successful password
            // sign-in.
            Phone.Answers.Enqueue("Yes");
            Phone.Launch();
            var signIn = SignIn("pat.jones@example.org", "Heart#2024");
            Assert.True(signIn.FindByName<ImageButton>("fingerbtn").IsVisible);
            Until(() => Top is MainPage, "the main page");
            Assert.Equal("true", Phone.Run(() => SecureStorage.GetAsync("TouchSignOnEnabled")).Result);
            Assert.Equal("pat.jones@example.org", Phone.Run(() => SecureStorage.GetAsync("username")).Result);

            // The scan signs in as soon as SignInPage appears, which may be gone before it is seen.
            Phone.Run(() => Application.Current.Properties.Remove("access_token"));
            OpenSignIn();
            Until(() => Top is MainPage && Token != null, "signed in by scan");

            // With scans now failing, the scan on opening sign-in and the tapped fingerprint
            // button each refuse, which gives the two toasts awaited below.
            CrossFingerprint.Current.ScanResult = FingerprintAuthenticationResultStatus.Failed;
            OpenSignIn();
            Tap(Shown<SignInPage>().FindByName<ImageButton>("fingerbtn"));
            Until(() => Phone.Toasts.Count(t => t.StartsWith("Fingerprint not recognized")) == 2, "the refused scans");
            NoCrash();
        }
    }
}
