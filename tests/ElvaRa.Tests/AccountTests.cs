/*
 * Drives the account screens on a simulated phone: registering from the sign-in page, matching the
 * new account to a patient record, the profile page's fields and picture, and the profile view
 * model's pickers. Proceed fills and submits the registration form. Register builds on Proceed by
 * queueing the answer for the create-account page's question first. FindMe fills and submits the
 * matching form. The tests chain these helpers and then check the toasts, the page on top, the
 * stored token and the stored profile. An answer must already be on Phone.Answers when the step
 * that raises its alert runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ElvaRa.Helpers;
using ElvaRa.Models;
using ElvaRa.ViewModels;
using ElvaRa.Views;
using Xamarin.Forms;
using Xunit;

namespace ElvaRa.Tests
{
    public class AccountTests : PhoneTest
    {
        /// <summary>
        /// Registers from the sign-in page that My Profile shows, as the app's main page, when no
        /// one is signed in.
        /// </summary>
        RegistrationPage Proceed(string email)
        {
            Phone.Launch();
            var menu = Shown<MenuPage>();
            // Opening My Profile while no one is signed in leads to the sign-in page, and the next
            // line waits for that page to be on top.
            Phone.Run(() => menu.MyProfile(null, null));
            Until(() => Top is SignInPage, "sign-in as the main page");
            Tap(Find<Button>(Shown<SignInPage>(), b => b.Text == "Sign Up"));
            var registration = Shown<RegistrationPage>();
            Type(registration.FindByName<Entry>("emailtxt"), email);
            Type(registration.FindByName<Entry>("passwordtxt"), "Secret#1");
            // The retyped password matches the first, so the form goes on to submission and is not
            // stopped on the page.
            Type(registration.FindByName<Entry>("repasswordtxt"), "Secret#1");
            Tap(registration.FindByName<Button>("signupbtn"));
            // The page is returned so that a caller can check it is still on top after a refused
            // registration.
            return registration;
        }

        /// <summary>
        /// The answer is queued before registering because the create-account page asks its
        /// question once the new account is signed in. The wait needs a token and exactly one
        /// alert, so the page must have asked once and only once.
        /// </summary>
        CreateAccountPage Register(string email, string answer)
        {
            Phone.Answers.Enqueue(answer);
            Proceed(email);
            var create = Shown<CreateAccountPage>();
            Until(() => Token != null && Phone.Alerts.Count == 1, "the new account signed in and asked");
            return create;
        }

        /// <summary>
        /// A null ssn leaves the chosen field untouched, which tests a Find Me with an empty
        /// number. ssnField picks either the full-number entry or the last-four entry.
        /// </summary>
        void FindMe(CreateAccountPage page, string lastName, DateTime birth, string ssnField, string ssn)
        {
            Type(page.FindByName<Entry>("LNameText"), lastName);
            // The date is set on the picker itself, inside Phone.Run like every other UI change
            // here.
            Phone.Run(() => page.FindByName<DatePicker>("DOBText").Date = birth);
            if (ssn != null)
                Type(page.FindByName<Entry>(ssnField), ssn);
            Tap(Find<Button>(page, b => b.Text == "Find Me"));
        }

        [Fact]
        public void ANewAccountMatchesItsPatientRecordAndOpensTheProfile()
        {
            // Answering "No" to the question shows the full-number frame. The last-four test
            // answers "Yes" and gets the other frame.
            var create = Register("sam.oneil@example.org", "No");
            Assert.True(create.FindByName<Frame>("FullSSN").IsVisible);

            // The last name is typed in lower case with an apostrophe, and the toast and the
            // stored profile below show that it still matches.
            FindMe(create, "o'neil", new DateTime(1975, 9, 30), "FullSSNText", "987650321");
            var profile = Shown<MyProfile>();
            Assert.Contains("Match Found!", Phone.Toasts);
            // The match is saved as exactly one Profile row in the RALVEVAN database, and it
            // carries the record's first name.
            Assert.Equal("Sam", Phone.Run(() => new Database("RALVEVAN").GetItems<Profile>().Single().fst_nm));
            Assert.True(profile.FindByName<Button>("skipbtn").IsVisible);
            // A true result means the profile page takes the back button itself, so a newly
            // matched user leaves only through skip.
            Assert.True(Phone.Run(() => profile.SendBackButtonPressed()));

            Tap(profile.FindByName<Button>("skipbtn"));
            Until(() => Top is MainPage, "the main page");
            NoCrash();
        }

        [Fact]
        public void ARefusedRegistrationIsToldAndGoesNoFurther()
        {
            var registration = Proceed("pat.jones@example.org");
            Until(() => Phone.Toasts.Count == 2, "the refusal");

            // Expired comes first, then the generic error. The registration page stays on top and
            // no token is stored.
            Assert.Equal(new[] { Expired, "There was an issue processing your request. Please try again later." }, Phone.Toasts);
            Assert.Same(registration, Top);
            Assert.Null(Token);
        }

        [Fact]
        public void TheLastFourMatchOrNotAndAnEmptySsnDoesNothing()
        {
            var create = Register("someone@example.org", "Yes");
            Assert.True(create.FindByName<Frame>("Last4SSN").IsVisible);

            // The first attempt leaves the number empty and the second types a non-numeric number.
            // The final toast list shows that neither of them raised a toast.
            FindMe(create, "Jones", new DateTime(1980, 4, 12), "SSNText", null);
            FindMe(create, "Jones", new DateTime(1980, 4, 12), "SSNText", "67a9");
            // The page reappears and the answer is No, with the full number left empty.
            Reappear(create, "No");
            // With the answer "No" and the full number empty, Find Me also adds no toast.
            Tap(Find<Button>(create, b => b.Text == "Find Me"));
            Reappear(create, "Yes");
            // Only the date of birth is one day off here, and that alone gives "No Match Found".
            // The next call, with the right date, matches.
            FindMe(create, "Jones", new DateTime(1980, 4, 13), "SSNText", "6789");
            Until(() => Phone.Toasts.Contains("No Match Found"), "no match");
            FindMe(create, "Jones", new DateTime(1980, 4, 12), "SSNText", "6789");
            Shown<MyProfile>();
            Assert.Equal(new[] { Expired, "No Match Found", "Match Found!" }, Phone.Toasts);
            NoCrash();
        }

        /// <summary>
        /// Counts the alerts, queues the answer, then fires disappearing and appearing so the page
        /// asks again. It then waits for exactly one more alert.
        /// </summary>
        void Reappear(CreateAccountPage page, string answer)
        {
            var asked = Phone.Alerts.Count;
            Phone.Answers.Enqueue(answer);
            Phone.Run(() => { page.SendDisappearing(); page.SendAppearing(); });
            Until(() => Phone.Alerts.Count == asked + 1, "asked again");
            Phone.Run(() => { });
        }

        [Fact]
        public void MyProfileShowsTheStoredProfileByNameAndThePickedPicture()
        {
            // A three-byte temp file is used as the picked picture. The loop at the end reads both
            // image sources back and expects exactly those 3 bytes.
            Phone.PicturePath = Path.GetTempFileName();
            File.WriteAllBytes(Phone.PicturePath, new byte[] { 1, 2, 3 });
            Phone.Launch();
            SignIn("pat.jones@example.org", "Heart#2024");
            Until(() => Top is MainPage, "signed in");
            var menu = Shown<MenuPage>();
            Phone.Run(() => menu.MyProfile(null, null));
            var page = Shown<MyProfile>();

            string Shows(string entry) => Phone.Run(() => page.FindByName<Entry>(entry).Text);
            // The stored codes are shown by name in the read-only entries.
            Assert.Equal(("Female", "Caucasian", "Divorced", "LA"), (Shows("genderEntry"), Shows("raceEntry"), Shows("msEntry"), Shows("stateEntry")));
            // concatphone holds the phone number as bare digits.
            Assert.Equal("5551234567", ((MyProfileViewModel)page.BindingContext).concatphone);

            // The form is kept so the test can check that tapping the full-size picture puts this
            // same content back.
            var form = page.Content;
            Tap(page.FindByName<ImageButton>("profilepic"));
            Until(() => page.Content is Image, "the picked picture");
            var picture = (Image)page.Content;
            // The picture's first gesture recognizer closes the full-size view.
            Phone.Run(() => ((TapGestureRecognizer)picture.GestureRecognizers[0]).SendTapped(picture));
            Assert.Same(form, page.Content);
            foreach (var shown in new[] { picture.Source, page.FindByName<ImageButton>("profilepic").Source })
            {
                var read = new MemoryStream();
                ((StreamImageSource)shown).Stream(CancellationToken.None).Result.CopyTo(read);
                Assert.Equal(3, read.Length);
            }
            NoCrash();
        }

        [Fact]
        public void ACodeOutsideItsListLeavesItsPickerEmptyAndAKnownCodePicksItsEntry()
        {
            // The race code is outside the race list, so no picker entry is selected. The marital
            // code maps to the fourth status.
            Store(new Profile { rac_cd = 99999, mry_sta_cd = 2298 });
            var viewModel = Phone.Run(() => new MyProfileViewModel());

            Assert.Null(viewModel.raceindex);
            Assert.Same(viewModel.MaritalStatuses[3], viewModel.maritalindex);
        }
    }
}
