/*
 * Covers the settings page, employee sign-in, the staff directory and the about page.
 * SignInEmployee fills in the employee form and submits it. A good sign-in stores the user name in
 * SecureStorage and fills the CorpDir table. The directory page lists its view model's Dirs, which
 * the search bar and the filter segment narrow or replace.
 */
using System.Linq;
using ElvaRa.Controls;
using ElvaRa.Helpers;
using ElvaRa.Models;
using ElvaRa.ViewModels;
using ElvaRa.Views;
using Microsoft.AppCenter;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ElvaRa.Tests
{
    public class EmployeeTests : PhoneTest
    {
        void SignInEmployee(EmployeeSignInPage page, string password)
        {
            Type(page.FindByName<Entry>("txtUserName"), "jdoe");
            Type(page.FindByName<Entry>("txtUserPas"), password);
            Tap(Find<Button>(page, b => b.Text == "LogIn"));
        }

        [Fact]
        public void SettingsShowTheVersionAndDeviceAndKeepTheParkingSwitch()
        {
            var page = Open<SettingsPage>(MenuItemType.Settings);
            var viewModel = (SettingsViewModel)page.BindingContext;
            var version = typeof(App).Assembly.GetName().Version;

            Assert.Equal($"RALVEVAN Mobile Version: {version.ToString(3)} ({version.Revision})", viewModel.VersionString);
            Until(() => viewModel.DeviceID == AppCenter.GetInstallIdAsync().Result.ToString(), "this device's id");
            Assert.True(Find<Switch>(page).IsToggled);
            // Turning the switch off writes false to Application.Current.Properties, and a new
            // SettingsViewModel reads that false back.
            Phone.Run(() => Find<Switch>(page).IsToggled = false);
            Assert.False((bool)Application.Current.Properties["ParkingNotificationsEnabled"]);
            Assert.False(Phone.Run(() => new SettingsViewModel()).ParkingNotificationsEnabled);

            Tap(page.FindByName<Button>("employeebtn"));
            // The sign-in page's image button closes it without signing in and returns to
            // settings.
            Tap(Find<ImageButton>(Shown<EmployeeSignInPage>()));
            Until(() => Current == page, "closed");
            Tap(page.FindByName<Button>("employeebtn"));
            var signIn = Shown<EmployeeSignInPage>();
            // A wrong password gives "LogIn Failed" and leaves the sign-in page open. The right
            // one, on the same page, returns to settings.
            SignInEmployee(signIn, "wrong");
            Until(() => Phone.Toasts.Contains("LogIn Failed"), "the failed sign-in");
            SignInEmployee(signIn, "Staff!2024");
            Until(() => Current == page, "back to settings");
            Assert.Equal("jdoe", Phone.Run(() => SecureStorage.GetAsync("Employeeusername")).Result);
            Until(() =>
            {
                var database = new Database("RALVEVAN");
                // The table is created before reading, so the check can run before the download
                // has made it.
                database.CreateTable<CorpDir>();
                return database.GetItems<CorpDir>().Count == 4;
            }, "the staff downloaded");
            NoCrash();
        }

        [Fact]
        public void TheParkingSwitchAndThePatientsTokenOutlastARelaunch()
        {
            Phone.Launch();
            SignIn("pat.jones@example.org", "Heart#2024");
            Until(() => Top is MainPage && Token != null, "signed in");
            var token = Token;

            var settings = Open<SettingsPage>(MenuItemType.Settings);
            Phone.Run(() => Find<Switch>(settings).IsToggled = false);
            // A newly opened settings page shows the stored false, and the patient's token is
            // unchanged.
            Assert.False(Find<Switch>(Open<SettingsPage>(MenuItemType.Settings)).IsToggled);
            Assert.Equal(token, Token);
            NoCrash();
        }

        [Fact]
        public void TheDirectorySendsAnUnknownUserToSignInThenListsSearchesAndDials()
        {
            // With no stored employee credentials, the sign-in page is opened over the directory,
            // which stays at the bottom of the detail navigation stack.
            var signIn = Open<EmployeeSignInPage>(MenuItemType.CorpDir);
            var directory = (CorporateDir)Phone.Run(() => Main.Detail.Navigation.NavigationStack[0]);
            // Closing the sign-in here opens the menu and leaves the sign-in page current.
            Tap(Find<ImageButton>(signIn));
            Assert.True(Main.IsPresented);
            Assert.Same(signIn, Current);

            SignInEmployee(signIn, "Staff!2024");
            var viewModel = (DirectoryViewModel)directory.BindingContext;
            Until(() => Current == directory && directory.FindByName<ListView>("DirectoryListView").ItemsSource is System.Collections.IList rows && rows.Count == 4, "the staff listed");
            Assert.Equal(new[] { "Baker", "Brooks", "Castro", "Doe" }, viewModel.Dirs.Select(d => d.LastName));
            // Each row has initials and an icon colour, and the colours differ from row to row.
            Assert.Equal(("AB", "#096b96", "#084d6b", "#0c8bc2"), (viewModel.Dirs[0].Initials, viewModel.Dirs[1].IconColor, viewModel.Dirs[2].IconColor, viewModel.Dirs[3].IconColor));

            // "jane" matches Doe through a field other than the last name, and "b" keeps Baker and
            // Brooks.
            Phone.Run(() => directory.FindByName<SearchBar>("searchbar").Text = "jane");
            Assert.Equal(new[] { "Doe" }, viewModel.Dirs.Select(d => d.LastName));
            Phone.Run(() => directory.FindByName<SearchBar>("searchbar").Text = "b");
            Assert.Equal(new[] { "Baker", "Brooks" }, viewModel.Dirs.Select(d => d.LastName));

            // The second segment button switches the list to departments and clears the search
            // text. A department row puts its name in LastName and its address in AssignmentTitle
            // and LocationDesc.
            Tap((Button)((StackLayout)directory.FindByName<SegmentControl>("FilterSegment").Content).Children[1]);
            Until(() => viewModel.Dirs.Count == 3, "the departments");
            Assert.Null(directory.FindByName<SearchBar>("searchbar").Text);
            var radiology = viewModel.Dirs.Single(d => d.LastName == "Radiology");
            Assert.Equal(("100 Main Street Floor 2", "Example City , Louisiana , 00501"), (radiology.AssignmentTitle, radiology.LocationDesc));
            // Selecting a department dials its number.
            Select(directory.FindByName<ListView>("DirectoryListView"), radiology);
            Assert.Equal("tel:5550100201", Phone.OpenedLinks.Last());

            // After the local departments are deleted, UpdateCommand leaves the list empty. The
            // pull-to-refresh command then brings the three departments back.
            Phone.Run(() =>
            {
                new Database("RALVEVAN").DeleteAll<Department>();
                viewModel.UpdateCommand.Execute(null);
            });
            Assert.Empty(viewModel.Dirs);
            Phone.Run(() => directory.FindByName<ListView>("DirectoryListView").RefreshCommand.Execute(null));
            Until(() => !viewModel.isRefreshing, "refreshed");
            Assert.Equal(new[] { "Cardiology", "Laboratory", "Radiology" }, viewModel.Dirs.Select(d => d.LastName));
            NoCrash();
        }

        [Fact]
        public void CredentialsThatNoLongerValidateSendTheUserToSignInAgain()
        {
            // Credentials are stored before opening the directory, so the sign-in page opens with
            // a stored user name.
            Phone.Run(() =>
            {
                SecureStorage.SetAsync("Employeeusername", "jdoe");
                SecureStorage.SetAsync("Employeepassword", "Old!2023");
            });
            Open<EmployeeSignInPage>(MenuItemType.CorpDir);
        }

        [Fact]
        public void TheAboutPageOpensTheStoreAndTheSupportMail()
        {
            // This answer is queued for the alert that the Portal menu raises, and it leads to the
            // about page.
            Phone.Answers.Enqueue("I don’t have a portal account.");
            Phone.Launch();
            Shown<WelcomePage>();
            Phone.Run(() => Main.NavigateFromMenu((int)MenuItemType.Portal, true));
            var about = Shown<MyHealthProfileAboutPage>();

            // Every button in the about grid is tapped in order, and each one adds one opened
            // link.
            foreach (var button in ((Grid)((ScrollView)about.Content).Content).Children.OfType<Button>())
                Tap(button);

            Assert.Equal(new[] { "market://details?id=com.ecw.healow", "mailto:MyHealthProfile@clinic.example" }, Phone.OpenedLinks);
        }
    }
}
