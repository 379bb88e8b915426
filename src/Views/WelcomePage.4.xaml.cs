using ElvaRa.Helpers;
using PanCardView.EventArgs;
using System;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AiForms.Renderers;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePage : ContentPage
    {
        public WelcomePage()
        {
            InitializeComponent();
            BindingContext = new ViewModels.WelcomePageViewModel();
            // Runs after InitializeComponent, which creates the named footer labels this method
            // writes to.
            UpdateLastConfirmation();
            System.Diagnostics.Debug.WriteLine("---------->>>>> AppHomeUrl" + AppSettings.AppHomeUrl);
        }
        /// <summary>
        /// Footer labels are blanked when no confirmation has been stored, so the XAML default
        /// "Last Updated: " never shows without a value beside it.
        /// </summary>
        private void UpdateLastConfirmation()
        {
            string confirmation = AppSettings.LastConfirmation;
            if (string.IsNullOrEmpty(confirmation))
            {
                ConfirmationLabel.Text = string.Empty;
                ConfirmationTextLabel.Text = string.Empty;
            }
            else
            {
                ConfirmationLabel.Text = AppResources.LastUpdated;
                ConfirmationTextLabel.Text = confirmation;
            }
        }
        public void OnBookNowClicked(object sender, EventArgs e)
        {
            GeneralHelpers.OpenBookURL();
        }
        private void btnAddFavorite_Clicked(object sender, EventArgs e)
        {
        }
        private async void ConfirmationButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                bool result = await GeneralHelpers.DisplayAlertAsync("Refresh Information", "Would you like to update your data?", "Yes", "No");
                if (result)
                {
                    await GeneralHelpers.GetUpdatedApplicationData();
                    // Re-reads the stored confirmation so the footer reflects the data just
                    // fetched; skipped when the user answers No.
                    UpdateLastConfirmation();
                }
            }
            catch (Exception ex)
            {
                // Failures are only appended to ACR; the user sees no error and the footer keeps
                // its previous text.
                ACR.Append("Method:ConfirmationButton_Clicked " + ex.StackTrace + " ");
            }
        }
        /// <summary>
        /// Shared by every BOOK button in the item template, so it opens the same booking URL
        /// whichever physician is tapped.
        /// </summary>
        private void OnClickBookNow(object sender, EventArgs e)
        {
            GeneralHelpers.OpenBookURL();
        }
    }
}
