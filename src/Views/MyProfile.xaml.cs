/*
 * Code-behind for a profile page that works in two modes, chosen by the constructor flag. In modal
 * mode it shows a skip button and hides the menu buttons, and saving replaces the app's main page.
 * Otherwise it starts a profile fetch on each appearance, and saving opens the side menu of the
 * root MainPage. The picture button lets the user pick an image and preview it full-page. The tap
 * handlers focus pickers so that tapping a row opens its choices.
 */
using System;
using System.IO;
using ElvaRa.Controls;
using ElvaRa.Services;
using ElvaRa.ViewModels;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyProfile : ContentPage
    {
        /// <summary>
        /// Set once in the constructor; OnAppearing and SaveBtn both branch on it.
        /// </summary>
        bool IsModal;
        MyProfileViewModel viewModel;
        public MyProfile(bool isModal)
        {
            IsModal = isModal;
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "Back");
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            Analytics.TrackEvent("My Profile Page Visited");
            // Each time the page appears, a new view model is bound, replacing the one bound
            // before.
            BindingContext = viewModel = new MyProfileViewModel();
            if (IsModal) {
                skipbtn.IsVisible = true;
                menubtn.IsVisible = false;
                imenubtn.IsVisible = false;
            } else {
                // The fetch runs only outside modal mode, and OnAppearing does not wait for it to
                // finish.
                GetParagonData.start_getMyProfileAsync();
            }
        }

        void SaveBtn(System.Object sender, System.EventArgs e)
        {
            if (IsModal)
            {
                // Setting a new MainPage drops this page and whatever navigation held it.
                Application.Current.MainPage = new MainPage();
            }
            else
            {
                RootPage.IsPresented = true;
            }

        }

        async void PictureBtnAsync(object sender, EventArgs e)
        {
            // A null stream means nothing was picked, and the page stays as it is.
            var picstream = await DependencyService.Get<IPicturePicker>().GetImageStreamAsync();
            if (picstream != null)
            {
                // The picture is read once, and the stream factory hands each view that shows it
                // a stream of its own.
                var picture = new MemoryStream();
                await picstream.CopyToAsync(picture);
                Image img = new Image { Source = ImageSource.FromStream(() => { return new MemoryStream(picture.ToArray()); }), BackgroundColor = Color.Gray };
                // The current form is kept so the tap handler can put it back.
                var form = Content;
                TapGestureRecognizer t = new TapGestureRecognizer();
                t.Tapped += (sender2, args) =>
                {
                    Content = form;
                    profilepic.Source = img.Source;
                };
                img.GestureRecognizers.Add(t);
                // Shows the chosen picture over the whole page; tapping it brings the form back
                // and also copies it to profilepic.
                Content = img;
                ((ImageButton)sender).Source = img.Source;
            }
        }

        /// <summary>
        /// This is null whenever the current main page is not a MainPage, which OnBackButtonPressed
        /// checks for.
        /// </summary>
        MainPage RootPage { get => Application.Current.MainPage as MainPage; }

        /// <summary>
        /// Returning true stops the platform's default back navigation and opens the side menu
        /// instead; during first-time setup there is no menu, and back does nothing.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (RootPage != null)
                RootPage.IsPresented = true;
            return true;
        }

        private void MenuBtn(object sender, EventArgs e)
        {
            RootPage.IsPresented = true;
        }

        private void GenderTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Focusing a picker opens its list of choices, so the whole row acts as the picker.
            genderpicker.Focus();
        }

        private void RaceTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            racepicker.Focus();
        }

        private void MSTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            mspicker.Focus();
        }

        private void PCMTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            pcmpicker.Focus();
        }

        private void PTTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            ptpicker.Focus();
        }

        private void StateTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            statepicker.Focus();
        }
    }
}
