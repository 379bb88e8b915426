/*
 * Code-behind for a surgery tracking page whose SurgeryListViewModel holds the list, the refresh
 * state and the registration form toggle. A surgery number can arrive through the constructor,
 * which is the route used when tracking starts from outside the app. It is kept in a field until
 * the page disappears. Each appearance triggers a refresh unless one is already running. Tapping a
 * row or its animation asks the user to subscribe or unsubscribe through GetParagonData, then
 * refreshes the list if the call reports success.
 */
using ElvaRa.Controls;
using ElvaRa.Models;
using ElvaRa.Services;
using ElvaRa.ViewModels;
using Microsoft.AppCenter.Analytics;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurgeryListPage : ContentPage
    {
        /// <summary>
        /// Holds the surgery number passed in, or null once the page has disappeared; it is both
        /// the refresh argument and the value prefilled into txtSurgeryNumber.
        /// </summary>
        private string Surgery;

        public SurgeryListPage(string surgery)
        {
            Surgery = surgery;
            InitializeComponent();

            // BindingContext must already be a SurgeryListViewModel after InitializeComponent, or
            // this cast throws; the IsRefreshing check skips starting a second update while one is
            // still running.
            var viewModel = (SurgeryListViewModel)BindingContext;

             if(!viewModel.IsRefreshing)
                viewModel.UpdateCommand.Execute(this.Surgery);
        }

        protected override void OnAppearing()
        {
            // This refresh repeats the constructor's, so a freshly created page may request twice
            // unless the first is still marked as refreshing when the page appears.
            var viewModel = (SurgeryListViewModel)BindingContext;
            if (!viewModel.IsRefreshing)
                viewModel.UpdateCommand.Execute(this.Surgery);
            
            Analytics.TrackEvent("Surgery Tracker Page Visited");
            base.OnAppearing();
            //will enter here if trying to track surgery from outside app
            if (Surgery != null)
            {
                // Prefills the search box only when a number was supplied; when the field is null,
                // whatever text the box holds is left unchanged.
                txtSurgeryNumber.Text = Surgery;
            }

            if (txtSurgeryNumber.IsFocused)
            {
                // Drops focus so the prefilled box does not keep the keyboard open when the page
                // shows.
                txtSurgeryNumber.Unfocus();
            }
        }

        /// <summary>
        /// Because the field is cleared here, later appearances pass null to UpdateCommand and no
        /// longer prefill the box.
        /// </summary>
        protected override void OnDisappearing()
        {
            //ensure global variable is reset if the user unsubscribes from list and tries to re-track this surgery.
            Surgery = null;
            base.OnDisappearing();
        }

        /// <summary>
        /// Validates in order surgery number, first name, last name, and shows a toast only for the
        /// first missing one. Whitespace-only text passes these checks. Only the surgery number is
        /// passed to SearchChanged.
        /// </summary>
        private void Searchbar_SearchButtonPressed(object sender, EventArgs e)
        {
            if (txtSurgeryNumber.Text == "" || txtSurgeryNumber.Text == null )
            {
                DependencyService.Get<IToastMessage>().LongAlert("A Surgery Number is required to begin tracking a surgery");
            }
            else if(txtFirstName.Text == "" || txtFirstName.Text == null)
            {
                DependencyService.Get<IToastMessage>().LongAlert("A First Name is required to begin tracking a surgery");
            }
            else if (txtLastName.Text == "" || txtLastName.Text == null)
            {
                DependencyService.Get<IToastMessage>().LongAlert("A Last Name is required to begin tracking a surgery");
            }
            
            else
            ((SurgeryListViewModel)BindingContext).SearchChanged.Execute(txtSurgeryNumber.Text);
        }
        private async void DirectoryListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItem is cast straight to SurgeryListing. An isSubscribed of exactly 0 means
            // not subscribed, and any other value is handled as subscribed.
            var surgery = (SurgeryListing)e.SelectedItem;

            if (surgery.isSubscribed == 0)
            {
                bool subscribe = await DisplayAlert("Subscribe to Surgery", "Would you like to start receiving notifications on the status of this surgery?", "Yes", "No");
                {

                    if (subscribe)
                    {
                        // Every platform other than iOS is reported to the server as "Android".
                        string platform;
                        if (Device.RuntimePlatform == "iOS")
                        {
                            platform = "iOS";
                        }
                        else
                        {
                            platform = "Android";
                        }

                        // The list is refreshed with a null argument, and only when the subscribe
                        // call returns true; if the user declines or the call fails, nothing
                        // changes on screen.
                        var success = await GetParagonData.start_SubscribeToSurgeryAsync(surgery.CasIntID, platform, surgery.CasStaID);

                        if (success) { ((SurgeryListViewModel)BindingContext).UpdateCommand.Execute(null); }
                    }
                }

            }
            else
            {
                // Same flow as subscribing, calling the unsubscribe endpoint with the same id,
                // platform and status values.
                bool unsubscribe = await DisplayAlert("Subscribe to Surgery", "Are you sure you would like to stop receiving notifications on the status of this surgery?", "Yes", "No");
                {

                    if (unsubscribe)
                    {
                        string platform;
                        if (Device.RuntimePlatform == "iOS")
                        {
                            platform = "iOS";
                        }
                        else
                        {
                            platform = "Android";
                        }

                        var success = await GetParagonData.start_UnsubscribeToSurgeryAsync(surgery.CasIntID, platform, surgery.CasStaID);

                        if(success) { ((SurgeryListViewModel)BindingContext).UpdateCommand.Execute(null); }
                    }

                }

            }

        }
        private async void AnimationView_OnClick(object sender, EventArgs e)
        {
            // The tapped animation's BindingContext is the row's SurgeryListing, so this handler
            // repeats the row-selection flow for that item.
            SurgeryListing surgery = (SurgeryListing)((Lottie.Forms.AnimationView)sender).BindingContext;
            if (surgery.isSubscribed == 0)
            {
                bool subscribe = await DisplayAlert("Subscribe to Surgery", "Would you like to start receiving notifications on the status of this surgery?", "Yes", "No");
                {

                    if (subscribe)
                    {
                        string platform;
                        if (Device.RuntimePlatform == "iOS")
                        {
                            platform = "iOS";
                        }
                        else
                        {
                            platform = "Android";
                        }

                        var success = await GetParagonData.start_SubscribeToSurgeryAsync(surgery.CasIntID, platform, surgery.CasStaID);

                        if (success) { ((SurgeryListViewModel)BindingContext).UpdateCommand.Execute(null); }
                    }
                }

            }
            else
            {
                bool unsubscribe = await DisplayAlert("Subscribe to Surgery", "Are you sure you would like to stop receiving notifications on the status of this surgery?", "Yes", "No");
                {

                    if (unsubscribe)
                    {
                        string platform;
                        if (Device.RuntimePlatform == "iOS")
                        {
                            platform = "iOS";
                        }
                        else
                        {
                            platform = "Android";
                        }

                        var success = await GetParagonData.start_UnsubscribeToSurgeryAsync(surgery.CasIntID, platform, surgery.CasStaID);

                        if (success) { ((SurgeryListViewModel)BindingContext).UpdateCommand.Execute(null); }
                    }

                }

            }
        }
        /// <summary>
        /// Showing the registration form is driven entirely by the view model flag, which the XAML
        /// presumably binds to.
        /// </summary>
        private void AddButton_Clicked(object sender, EventArgs e)
        {

            ((SurgeryListViewModel)BindingContext).ShowRegistration = true;

        }
        /// <summary>
        /// Hides the registration form by clearing the same flag; nothing typed is reset here.
        /// </summary>
        private void BtnCancel_Clicked(object sender, EventArgs e)
        {
            ((SurgeryListViewModel)BindingContext).ShowRegistration = false;
        }

        private async void Share_Clicked(object sender, EventArgs e)
        {
            // The button's BindingContext is the SurgeryListing of the row it sits in.
            var surgery = (SurgeryListing)((Button)sender).BindingContext;
            ShareTextRequest request = new ShareTextRequest();

            // The link and message both embed CasIntID; for an id of 123 the text reads "Track
            // Surgery #123".
            request.Uri = $"https://surgerytracker.example/26/{surgery.CasIntID}";
            request.Text = $"I’d like to share surgery status updates with you.\nTrack Surgery #{surgery.CasIntID} using your RALVEVAN Mobile app or download the app now to start >";
            request.Title = "Share Surgery Link";

            await Share.RequestAsync(request);
        }

        /// <summary>
        /// Null whenever the application's main page is not a MainPage.
        /// </summary>
        private MainPage RootPage => Application.Current.MainPage as MainPage;

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so instead of the default back
            // navigation the root page's IsPresented is set.
            RootPage.IsPresented = true;
            return true;
        }
    }
}
