/*
 * Signs an employee in with the typed user name and password, then starts loading department and
 * corporate directory data and closes the page. The Wait flag given to the constructor decides
 * whether the corporate directory must finish loading before the page closes, and whether the
 * close button sets the root page's IsPresented instead of popping.
 */
using ElvaRa.Controls;
using Microsoft.AppCenter.Analytics;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElvaRa.Models;
using ElvaRa.Services;
using System.Threading.Tasks;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeSignInPage : ContentPage
    {
        bool Wait;
        MainPage RootPage => Application.Current.MainPage as MainPage;

        public EmployeeSignInPage(bool wait)
        {
            Wait = wait;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

        }
        protected override void OnAppearing()
        {
            Analytics.TrackEvent("Employee Login Page Visited");
            base.OnAppearing();
        }

        //  Log in button clicked
        async void Button_Clicked(object sender, EventArgs e)
        {
            indicator.IsVisible = true;
            indicator.IsRunning = true;

            // On a false result only a toast is shown and the page stays open; the indicator is
            // hidden at the end on every path.
            if (await GetEmployeeData.start_validateEmployeeAsync(txtUserName.Text, txtUserPas.Text))
            {

                _ = Task.Run(() => { GetEmployeeData.start_getDepartDirectoryAsync(); });

                if(Wait == true)
                {
                    // If this returns false, the page stays open and the spinner is cleared below.
                    if( await GetEmployeeData.start_getCorpDirectoryAsync())
                    {
                        indicator.IsRunning = false;
                        indicator.IsVisible = false;
                        await Navigation.PopAsync();
                    }
                }
                else
                {
                    // Without Wait, both directory loads run in the background and the page closes
                    // at once.
                    _ = Task.Run(() => { GetEmployeeData.start_getCorpDirectoryAsync(); });
                    await Navigation.PopAsync();
                }
            }
            else
            {
                DependencyService.Get<IToastMessage>().LongAlert("LogIn Failed");
            }

            indicator.IsRunning = false;
            indicator.IsVisible = false;
        }

        private async void CloseButton_Clicked(object sender, EventArgs e)
        {
            if (Wait == true)
            {
                this.RootPage.IsPresented = true;
            }
            else
            {
                await Navigation.PopAsync();
            }
        }
    }
}
