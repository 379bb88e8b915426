/*
 * Code-behind for a provider search page: it logs a visit on appearing, passes search text changes
 * to the view model's command, and opens a booking link or the phone dialer for the row whose
 * button was tapped.
 */
using System;
using Xamarin.Forms;
using ElvaRa.ViewModels;
using ElvaRa.Models;
using Microsoft.AppCenter.Analytics;

namespace ElvaRa.Views
{
    public partial class ProviderPage : ContentPage
    {
        private MainPage RootPage => Application.Current.MainPage as MainPage;

        public ProviderPage()
        {
            InitializeComponent();
            // Clearing the selection at once keeps rows from staying highlighted; the resulting
            // second event with a null item simply clears again.
            physicianList.ItemSelected += (sender, e) =>
            {
                var list = (ListView)sender;
                list.SelectedItem = null;
            };
        }

        override protected void OnAppearing()
        {
            Analytics.TrackEvent("Provider Search Page Visited");
            base.OnAppearing();
        }
        /// <summary>
        /// Throws InvalidCastException unless the BindingContext is a ProviderPageViewModel.
        /// </summary>
        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((ProviderPageViewModel)BindingContext).SearchChanged.Execute(null);
        }
        void BookButton_Clicked(object sender, EventArgs e)
        {
            // The Uri constructor throws if PageUrl is null or not an absolute address.
            Uri link = new Uri(((RALVEVANPhysician)((Button)sender).BindingContext).PageUrl);
            Device.OpenUri(link);
        }
        void PhoneButton_Clicked(object sender, EventArgs e)
        {
            // Row's BindingContext is the RALVEVANPhysician from its template cell, so the tapped
            // row's number is dialed without any list selection.
            RALVEVANPhysician physician = (RALVEVANPhysician)((Button)sender).BindingContext;
            Uri link = new Uri("tel:" + physician.PPhone);
            Device.OpenUri(link);
        }

    }
}
