/*
 * Signs the user in with an email and password, or with a fingerprint scan that replays
 * credentials saved after an earlier password sign-in. OnAppearing checks for a fingerprint reader
 * and caches the result in hasReader, which Button_Clicked later reads to decide whether to offer
 * enrollment. A successful password sign-in can set the "TouchSignOnEnabled" flag and store the
 * username and password in SecureStorage. fingerprintsignon reads those values back. Every
 * successful path starts a profile fetch and replaces the application's main page.
 */
using ElvaRa.Controls;
using ElvaRa.Models;
using ElvaRa.Services;
using Microsoft.AppCenter.Analytics;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignInPage : ContentPage
    {
        /// <summary>
        /// Set only in OnAppearing, so it keeps its default value if the login button is pressed
        /// before that check finishes.
        /// </summary>
        FingerprintAvailability hasReader;

        public SignInPage()
        {
            InitializeComponent();
            // Replaces the app-wide Facebook callback with a handler that ignores the token.
            App.PostSuccessFacebookAction = (token) =>
            {
            };
        }
        public void Register(Object sender, EventArgs args){
            var registerPage = new RegistrationPage();
            Navigation.PushModalAsync(registerPage, false);
        }
        protected override async void OnAppearing()
        {
            Analytics.TrackEvent("Login Page Visited");

            // Enrollment needs the reader to report Available. Other availability states leave the
            // fingerprint button at its XAML visibility.
            hasReader = await CrossFingerprint.Current.GetAvailabilityAsync();

            if (hasReader == FingerprintAvailability.Available)
            {
                fingerbtn.IsVisible = true;

                // GetAsync yields null for a missing key, and null never equals "true", so a user
                // who never enrolled is not prompted for a scan.
                string touches = await SecureStorage.GetAsync("TouchSignOnEnabled");

                if (touches == "true")
                {
                    // The scan starts without being awaited, so base.OnAppearing runs at once
                    // instead of after authentication finishes.
                    fingerprintsignon();
                }
            }
            base.OnAppearing();
        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            indicator.IsVisible = true;
            indicator.IsRunning = true;

            bool loginSuccess = await GetParagonData.start_getTokenAsync(txtUserEmail.Text, txtUserPas.Text);

            indicator.IsRunning = false;
            indicator.IsVisible = false;

            if (loginSuccess)
            {
                // The profile fetch is not awaited, so the main page is created while it is still
                // running.
                GetParagonData.start_getMyProfileAsync();

                if (hasReader == FingerprintAvailability.Available){
                    string touches = await SecureStorage.GetAsync("TouchSignOnEnabled");

                    // Only users who have not yet enrolled are asked. Enrolled users skip to the
                    // else branch.
                    if (touches != "true"){
                        bool answer = await DisplayAlert("One touch sign on", "Would you like to enroll in fingerprint sign on?", "Yes", "No");
                        if (answer){
                            FingerprintAuthenticationResult result = await CrossFingerprint.Current.AuthenticateAsync("Sign in using your fingerprint scan");
                            if (result.Authenticated)
                            {
                                DependencyService.Get<IToastMessage>().LongAlert(result.Status.ToString());
                                try
                                {
                                    // The flag, username and password are written together in this
                                    // try. A storage exception is reported as a toast, and sign-in
                                    // still continues to the main page.
                                    await SecureStorage.SetAsync("TouchSignOnEnabled", "true");
                                    await SecureStorage.SetAsync("username", txtUserEmail.Text);
                                    await SecureStorage.SetAsync("password", txtUserPas.Text);
                                }
                                catch (Exception t)
                                {
                                    DependencyService.Get<IToastMessage>().LongAlert(t.Message);
                                }
                            }
                            else
                            {
                                DependencyService.Get<IToastMessage>().LongAlert(result.ErrorMessage);
                            }
                        }
                    }
                    else{
                        // Re-saving the credentials on each password sign-in keeps later
                        // fingerprint sign-ins using the most recently typed values.
                        await SecureStorage.SetAsync("username", txtUserEmail.Text);
                        await SecureStorage.SetAsync("password", txtUserPas.Text);
                    }
                }

                // Runs only after any enrollment dialog and scan have completed.
                Application.Current.MainPage = new MainPage();
            }
            else
            {
                DependencyService.Get<IToastMessage>().LongAlert("LogIn Failed");
            }
        }

        private async void fingerprint_Clicked(object sender, EventArgs e)
        {
            string touches = await SecureStorage.GetAsync("TouchSignOnEnabled");

            if (touches == "true"){
                // Tapping the button repeats the same scan-then-login flow that OnAppearing
                // triggers automatically.
                fingerprintsignon();
            }
            else{
                DependencyService.Get<IToastMessage>().LongAlert("Sign in to enrole in touch sign on");
            }
        }

        private async void fingerprintsignon(){
            FingerprintAuthenticationResult result = await CrossFingerprint.Current.AuthenticateAsync("Sign in using your fingerprint scan");
            if (result.Authenticated)
            {
                try
                {
                    // These are the values stored by Button_Clicked after a successful password
                    // sign-in.
                    string username = await SecureStorage.GetAsync("username");
                    string password = await SecureStorage.GetAsync("password");

                    bool loginSuccess = await GetParagonData.start_getTokenAsync(username, password);

                    // A false result leaves the page in place.
                    if (loginSuccess){
                        GetParagonData.start_getMyProfileAsync();

                        Application.Current.MainPage = new MainPage();
                    }
                }
                catch (Exception)
                {
                    // Covers exceptions from reading storage or from the token request.
                    DependencyService.Get<IToastMessage>().LongAlert("LogIn Failed");
                }
            }
            else
            {
                DependencyService.Get<IToastMessage>().LongAlert(result.ErrorMessage);
            }
        }
    }
}
