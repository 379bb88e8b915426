/*
 * Settings screen code-behind: each time it appears it logs an analytics event and runs the bound
 * SettingsViewModel's connect command, while the parking switch forwards toggles to that view
 * model and back presses open the root menu.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElvaRa.Models;
using ElvaRa.ViewModels;
using Microsoft.AppCenter.Analytics;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();

           
        }

        protected override void OnAppearing()
        {
            Analytics.TrackEvent("Settings Page Visited");
            base.OnAppearing();

            var viewModel = (SettingsViewModel)BindingContext;

            // Runs again on every appearance, including returning from the pushed sign-in page.
            viewModel.ConnectCommand.Execute(null);
        }

        void Employeebtn_Clicked(object sender, EventArgs e)
        {
            // The second false disables the push animation.
            Navigation.PushAsync(new EmployeeSignInPage(false), false);
        }

        void ParkingSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            var viewModel = (SettingsViewModel)BindingContext;

            viewModel.ToggleChanged.Execute(null);
        }

        #region Hamburger Support

        private MainPage RootPage => Application.Current.MainPage as MainPage;

        protected override bool OnBackButtonPressed()
        {
            // RootPage is null unless the app's MainPage is a MainPage, which would throw here.
            RootPage.IsPresented = true;
            // Returning true consumes the back press, so the page is never popped.
            return true;
        }

        #endregion
    }
}
