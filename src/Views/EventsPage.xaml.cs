using System;
using ElvaRa.Models;
using ElvaRa.ViewModels;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsPage : ContentPage
    {
        public EventsPage()
        {
            InitializeComponent();
            ListEventItems.ItemSelected += async (object sender, SelectedItemChangedEventArgs e) =>
            {
                if (e.SelectedItem == null)
                {
                    return;
                }

                EventDetailPage detailPage = new EventDetailPage();
                // The cast with "as" gives null when the selected item is not a RALVEVANEvent, and
                // the page then gets no binding context.
                detailPage.BindingContext = e.SelectedItem as RALVEVANEvent;
                await Navigation.PushAsync(detailPage);
                // Clearing the selection lets the same event be opened again; setting it to null
                // raises ItemSelected again, which the check above skips.
                ListEventItems.SelectedItem = null;
            };
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, so returning from a detail page counts as another visit.
            Analytics.TrackEvent("All Events Page Visited");
            base.OnAppearing();
        }

        /// <summary>
        /// Each Register button's BindingContext is its card's RALVEVANEvent. The button is hidden
        /// when EventURL is null or empty, so the Uri is only built for a non-empty value.
        /// </summary>
        private async void Register_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(((RALVEVANEvent)((Button)sender).BindingContext).EventURL));
        }

        private void FilterDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            ((EventPageViewModel)BindingContext).Refresh.Execute(null);
        }
    }
}
