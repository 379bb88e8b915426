/*
 * Backs an about page whose two click handlers hand off to other apps: one asks a platform service
 * to show a fixed app identifier, the other starts an email.
 */
using ElvaRa.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyHealthProfileAboutPage : ContentPage
    {
        public MyHealthProfileAboutPage()
        {
            InitializeComponent();
        }

        private void AppStore_Clicked(object sender, EventArgs e)
        {
            // ILaunchApp is resolved through DependencyService on each click.
            DependencyService.Get<ILaunchApp>().Show("com.ecw.healow");
        }

        private void SendEmail_Clicked(object sender, EventArgs e)
        {
            // The mailto URI lets the device's mail handler open a draft to this recipient.
            Device.OpenUri(new Uri("mailto:MyHealthProfile@clinic.example"));
        }
    }
}
