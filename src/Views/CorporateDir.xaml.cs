/*
 * Shows a directory listing that re-checks stored employee credentials each time the page appears,
 * then either refreshes the view model or pushes a sign-in page. Credential checks run on a
 * background task, and all UI work is marshalled back to the main thread. Tapping a row dials its
 * phone number, and search and segment changes are forwarded to view model commands. The back
 * button opens the root page's menu instead of leaving.
 */
using System;
using System.Threading.Tasks;
using ElvaRa.Services;
using ElvaRa.ViewModels;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CorporateDir : ContentPage
    {
        public CorporateDir()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Removing the handler before adding it keeps one subscription across repeated
            // appearances, so a tap dials only once.
            DirectoryListView.ItemSelected -= DirectoryListView_ItemSelected;
            DirectoryListView.ItemSelected += DirectoryListView_ItemSelected;

            base.OnAppearing();

            Analytics.TrackEvent("Employee Corporate Directory Page Visited");

            //Validate User
            Task.Run(async () =>
            {
                //Get Users credentials
                String username = await SecureStorage.GetAsync("Employeeusername");
                String password = await SecureStorage.GetAsync("Employeepassword");

                // A missing stored username goes straight to sign-in without calling the
                // validation service.
                if (username != null)
                {

                    bool isUserValid = await GetEmployeeData.start_validateEmployeeAsync(username, password);

                    if (!isUserValid)
                    {
                        // Task.Run runs off the UI thread, so navigation has to be posted back to
                        // the main thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            //Navigate
                            Navigation.PushAsync(new EmployeeSignInPage(wait: true));
                        });

                    }

                    if (isUserValid)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            //Call Update Command In ViewModel
                            ((DirectoryViewModel)BindingContext).UpdateCommand.Execute(null);
                        });
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        //Navigate
                        Navigation.PushAsync(new EmployeeSignInPage(wait: true));
                    });
                }
            });

        }

        void DirectoryListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var listing = (ElvaRa.Models.CorpDir)e.SelectedItem;
            // A phone number of 5551234 becomes the URI tel:5551234, which the platform hands to
            // its dialer.
            Device.OpenUri(new Uri("tel:" + listing.PhoneNumber));
        }

        MainPage RootPage { get => Application.Current.MainPage as MainPage; }


        protected override bool OnBackButtonPressed()
        {

            RootPage.IsPresented = true;
            // Returning true consumes the back press, so the page is not popped.
            return true;
        }

        void SearchBar_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            ((DirectoryViewModel)BindingContext).SearchChanged.Execute(e.NewTextValue);
        }

        void SegmentControl_SelectedSegmentChanged(System.Object sender, System.Int32 e)
        {
            // Clearing the search text first drops any text filter before the segment command
            // runs.
            searchbar.Text = null;
            ((DirectoryViewModel)BindingContext).SegmentChanged.Execute(e);
        }


    }
}
