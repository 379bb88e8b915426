/*
 * Collects a star rating for a reason passed in by the caller and hands it to the view model for
 * submission. It shows or hides the menu's survey button from the stored "SurveyCount" preference,
 * and leaving the page resets the overlay, message and stars.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StarRatingPage : ContentPage
    {
        private ViewModels.StarRatingViewModel vm;

        private MainPage RootPage { get => Application.Current.MainPage as MainPage; }

        public StarRatingPage(string Case)
        {
            InitializeComponent();

            // The view model comes from the XAML binding context, so it exists only after
            // InitializeComponent.
            vm = (ViewModels.StarRatingViewModel)BindingContext;
            // "Billing|Refund" sets reason "Billing" and type "Refund"; without a bar only the
            // reason is set.
            string[] s = Case.Split('|');
            vm.SelectedReason = s[0];
            if (s.Length > 1)
                vm.SelectedReasonType = s[1];
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Analytics.TrackEvent("StarRating Page Visited", new Dictionary<string, string> { ["Reason"] = vm.SelectedReason});
            if (Preferences.Get("SurveyCount", 0) > 0)
            {
                (RootPage.Master as MenuPage).survBTN.IsVisible = true;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Overlay.IsVisible = false;
            txtMessage.Text = null;
            customRatingBar.Rating = 0;
        }

        private void customRatingBar_RatingChanged(object sender, float e)
        {
            // Convert.ToInt32 rounds halves to even: 2.5 becomes 2, 3.5 becomes 4.
            vm.SelectedRating = Convert.ToInt32(e);
        }

        async void btnSubmit_Clicked(System.Object sender, System.EventArgs e)
        {
            await vm.submitresults();

            // Read after submitting, so the button hides once the count reaches zero.
            if (Preferences.Get("SurveyCount", 0) == 0)
            {
                (RootPage.Master as MenuPage).survBTN.IsVisible = false;
            }
        }

        private void ReviewButton_Clicked(object sender, EventArgs e)
        {
            Xamarin.Forms.DependencyService.Get<Controls.IStoreReview>().OpenStoreReviewPage();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true cancels default back navigation; the menu drawer opens instead.
            RootPage.IsPresented = true;
            return true;
        }
    }
}
