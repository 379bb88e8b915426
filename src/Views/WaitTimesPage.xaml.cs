/*
 * Logs a visit event, has the bound view model refresh its list, then shows either the list or the
 * offline placeholders depending on network access. Selecting an entry opens a detail page for
 * that entry's location and clears the selection.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using ElvaRa.ViewModels;
using ElvaRa.Models;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitTimesPage : ContentPage
    {
        public WaitTimesPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            Analytics.TrackEvent("Express Care Wait Times Visited");
            base.OnAppearing();
            ((WaitTimesViewModel)BindingContext).UpdateList.Execute(null);
            base.OnAppearing();
            // Any state other than full Internet access, including local-only or constrained
            // access, counts as offline here.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                ListLocationItems.IsVisible = false;
                GridBack.BackgroundColor = Color.LightGray;
                NoInternet.IsVisible = true;
                NoInternet2.IsVisible = true;
                NoInternet3.IsVisible = true;
            }
            else
            {
                ListLocationItems.IsVisible = true;
                GridBack.BackgroundColor = Color.Default;
                NoInternet.IsVisible = false;
                NoInternet2.IsVisible = false;
                NoInternet3.IsVisible = false;
            }
        }

        async void ExpressListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this handler again with null; this check ignores
            // that second call.
            if (e.SelectedItem != null)
            {
                LocationDetailPage page = new LocationDetailPage();
                page.BindingContext = (e.SelectedItem as ExpressCare).location;
                await Navigation.PushAsync(page);
                // Resetting after the push lets the same row be tapped again and still fire
                // ItemSelected.
                ListLocationItems.SelectedItem = null;
            }
        }
    }
}
