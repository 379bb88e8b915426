/*
 * Shows a feedback form that prefills name and email from locally stored profile rows, checks the
 * input and sends it to a remote service. Each time the page appears, stored values fill the
 * entries and the frames of filled fields are hidden. When the page disappears, the message, topic
 * and overlay are reset so the next visit starts with a fresh form. A successful send shows the
 * overlay, while an incomplete form or a failed send shows a short toast.
 */
using ElvaRa.Controls;
using ElvaRa.Helpers;
using ElvaRa.Models;
using ElvaRa.Services;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackPage : ContentPage
    {
        private readonly Database database;

        public FeedbackPage()
        {
            database = new Database("RALVEVAN");
            // Creating the Profile table here means it exists before OnAppearing reads from it.
            database.CreateTable<Profile>();
            InitializeComponent();

            // Pressing Completed moves focus from one entry to the next, ending at the message
            // box.
            txtFirstName.Completed += (s, e) => { txtLastName.Focus(); };
            txtLastName.Completed += (s, e) => { txtEmail.Focus(); };
            txtEmail.Completed += (s, e) => { txtMessage.Focus(); };
        }
        protected override void OnAppearing()
        {
            var items = database.GetItems<Profile>();
            // Each row overwrites the fields, so with several profiles the last one wins. With
            // none, the entries keep their text and the frames stay visible.
            foreach (var item in items)
            {
                txtFirstName.Text = item.fst_nm;
                // A prefilled value hides its whole frame, so the user cannot see or edit it; a
                // blank one leaves the frame for the user to fill.
                if (!string.IsNullOrWhiteSpace(txtFirstName.Text))
                {
                    frameFirstName.IsVisible = false;
                }
                txtLastName.Text = item.lst_nm;
                if (!string.IsNullOrWhiteSpace(txtLastName.Text))
                {
                    frameLastName.IsVisible = false;
                }
                txtEmail.Text = item.e_mail_adr;
                if (!string.IsNullOrWhiteSpace(txtEmail.Text))
                {
                    frameEmail.IsVisible = false;
                }
            }
            Analytics.TrackEvent("Feedback Page Visited");
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Overlay.IsVisible = false;
            // Only the message and topic are cleared, because name and email are filled again from
            // the profile on the next appearance.
            txtMessage.Text = null;
            pickerType.SelectedItem = null;
        }
        private async void CreateMail(object sender, System.EventArgs e)
        {
            // Every field is required, and text made only of whitespace counts as empty.
            if (string.IsNullOrWhiteSpace(txtFirstName.Text) || string.IsNullOrWhiteSpace(txtLastName.Text) || string.IsNullOrWhiteSpace(txtEmail.Text) || pickerType.SelectedItem == null || string.IsNullOrWhiteSpace(txtMessage.Text))
            {
                DependencyService.Get<IToastMessage>().ShortAlert("Please fill out all fields before submitting");
            }
            else
            {
                var passed = await GetParagonData.start_SubmitFeedback(new RALVEVANFeedBack
                {
                    FirstName = txtFirstName.Text,
                    LastName = txtLastName.Text,
                    Email = txtEmail.Text,
                    Topic = pickerType.SelectedItem.ToString(),
                    Message = txtMessage.Text,
                    CreationDate = System.DateTime.Now
                });
                if (passed)
                {
                    Overlay.IsVisible = true;
                }
                else
                {
                    // On failure the form is left as it was, so the user can retry without
                    // retyping.
                    DependencyService.Get<IToastMessage>().ShortAlert("There was an issue processing your request. Please try again later.");
                }
            }
        }
        MainPage RootPage => Application.Current.MainPage as MainPage;
        protected override bool OnBackButtonPressed()
        {
            RootPage.IsPresented = true;

            // Returning true consumes the back press, so this page is not popped and the main
            // page's IsPresented is set instead.
            return true;
        }
        private void Button_Clicked(object sender, System.EventArgs e)
        {
            DependencyService.Get<IStoreReview>().OpenStoreReviewPage();
        }
    }
}
