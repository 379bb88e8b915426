/*
 * Registration screen that walks focus from email to password to repeat password, logs each visit
 * to App Center Analytics, and on Proceed asks GetParagonData to create the user, opening
 * CreateAccountPage modally only on success.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using ElvaRa.Services;
using Microsoft.AppCenter.Analytics;
using ElvaRa.Helpers;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationPage : ContentPage
    {
        public RegistrationPage()
        {
            InitializeComponent();
            // Pressing Return in a field moves focus onward; the repeat-password field has no
            // Completed handler.
            emailtxt.Completed += (object s, EventArgs e) =>
            {
                passwordtxt.Focus();
            };
            passwordtxt.Completed += (object s, EventArgs e) =>
            {
                repasswordtxt.Focus();
            };
        }

        protected override void OnAppearing()
        {
            Analytics.TrackEvent("Register Page Visited");
            base.OnAppearing();
        }

        /// <summary>
        /// Wired in XAML to the Proceed button's Clicked event. The next page opens only once the
        /// account is created.
        /// </summary>
        async void OnAlertYesNoClicked(object sender, EventArgs e)
        {
            // The three raw field texts go through unchecked here, and every false result shows
            // the same generic toast.
            if (await GetParagonData.start_CreateUserAsync(emailtxt.Text, passwordtxt.Text, repasswordtxt.Text))
                await Navigation.PushModalAsync(new CreateAccountPage());
            else
                DependencyService.Get<Controls.IToastMessage>().LongAlert("There was an issue processing your request. Please try again later.");
        }
    }
}
