/*
 * Code-behind for a page whose three button handlers each push a new WebPage onto the navigation
 * stack, giving it a self-service web address and a title.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeSelfServicePage : ContentPage
    {
        public EmployeeSelfServicePage()
        {
            // Builds the controls declared in the page's XAML, so it must run before they are
            // used.
            InitializeComponent();
        }

        private void Reset_Clicked(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new WebPage("https://selfservice.hospital.example/m/mReset", "Reset Password"));
        }

        private void Unlock_Clicked(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new WebPage("https://selfservice.hospital.example/m/mUnlock", "Unlock Account"));
        }
        private void Login_Clicked(object sender, System.EventArgs e)
        {
            // Unlike the other two handlers, this address carries a mobile flag in its query
            // string.
            Navigation.PushAsync(new WebPage("https://selfservice.hospital.example/m/mAuthorization.do?isMobile=true", "Account"));
        }
    }
}
