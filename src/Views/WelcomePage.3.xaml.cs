using System;
using Xamarin.Forms;
using System.Net.Http;
using ElvaRa.Services;
using Xamarin.Forms.Xaml;
using ElvaRa.Models;
using ElvaRa.Interfaces;
using ElvaRa.Helpers;
using ElvaRa.ViewModels;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePage : ContentPage
    {
        public WelcomePage()
        {
            var lvm = new WelcomeViewModel();
            this.BindingContext = lvm;
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            // Only a positive offset is saved, so leaving the page at the top keeps the earlier
            // saved position.
            if(scrollcontroler.ScrollY > 0)
                WelcomeViewModel.MiscScrollYList["Welcome"] = (double)scrollcontroler.ScrollY;
            base.OnDisappearing();
        }
        protected override void OnAppearing()
        {
            if (Device.RuntimePlatform == "iOS")
                scrollcontroler.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
            base.OnAppearing();
        }
        protected override void OnBindingContextChanged()
        {
            Task.Run(async () =>
            {
                await Task.Delay(1000);
                // The one-second delay gives the page time to lay out its content first; scrolling
                // earlier can fall short of the saved offset. A missing key leaves zero, so no
                // scroll happens.
                WelcomeViewModel.MiscScrollYList.TryGetValue("Welcome", out double currentScrollY);
                if(currentScrollY>0)
                    MainThread.BeginInvokeOnMainThread(async()=> await scrollcontroler.ScrollToAsync(0, currentScrollY, false));
            });
            var _viewModel = (WelcomeViewModel)BindingContext;
            if (_viewModel.IsBusy)
                return;
            base.OnBindingContextChanged();
        }
        public async void MoreDetails(object sender, EventArgs e)
        {
            // Sender's BindingContext is the tapped item, or null when the sender is not a Button.
            var objectTappedvm = (sender as Button)?.BindingContext;
            var _viewModel =(WelcomeViewModel)this.BindingContext;
            await _viewModel.PerformButtonTap(objectTappedvm);
        }
    }
}
