/*
 * Shows a map and a list of locations, and opens a detail page, a phone call or driving directions
 * for a chosen location. The constructor sets the map view and the list's selection handler once.
 * Each appearance logs a visit and refreshes the data with a new view model. Button handlers read
 * the location from the tapped button's binding context. The hardware back button opens the side
 * menu instead of leaving the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using ElvaRa.Services;
using ElvaRa.Models;
using ElvaRa.ViewModels;
using Xamarin.Forms.Maps;
using Microsoft.AppCenter.Analytics;


using Xamarin.Forms.Xaml;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationPage : ContentPage
    {
        public LocationPage()
        {
            InitializeComponent();
            


            // Must run after InitializeComponent, which creates MyMap and ListLocationItems.
            StartPage();
        }


        private void StartPage()
        {
            // The map starts on this fixed point with a 20-mile radius, whatever locations load
            // later.
            Position position = new Position(30.394301, -91.0939273);
            MyMap.MoveToRegion(MapSpan.FromCenterAndRadius(position, Xamarin.Forms.Maps.Distance.FromMiles(20)));


            ListLocationItems.ItemSelected += async (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    // An item that is not a Location arrives as a null binding context, because of
                    // the "as" cast.
                    await Navigation.PushAsync(new LocationDetailPage { BindingContext = e.SelectedItem as Models.Location});
                    
                    // Clearing the selection lets the same row be tapped again; this fires the
                    // handler once more with null, which the check above ignores.
                    ListLocationItems.SelectedItem = null;
                }
            };


        }


        protected override void OnAppearing()
        {

            #region Analytics
            Analytics.TrackEvent("Location Page Visited");

            #endregion


            base.OnAppearing();

            // Called on every appearance after the visit is tracked, not once at construction;
            // the list and pins are then built again from the fresh download.
            GetLocationData.start_get();
            BindingContext = new LocationViewModel();
        }

        public void LoadDetail(object sender, EventArgs args)
        {
            // The direct casts throw if the sender is not a Button or its context is not a
            // Location.
            Location itemTapped = (Location)((Button)sender).BindingContext;
            var page = new LocationDetailPage { BindingContext = itemTapped };
            // Not awaited, so the handler returns before navigation finishes.
            Navigation.PushAsync(page);
        }


        public void Dial(object sender, EventArgs args)
        {
            Location itemTapped = (Location)((Button)sender).BindingContext;
            Device.OpenUri(new Uri("tel:" + itemTapped.PhoneNumber));

        }


        public void Dial2(object sender, EventArgs args)
        {
            Location itemTapped = (Location)((Button)sender).BindingContext;
            // Same as Dial.
            Device.OpenUri(new Uri("tel:" + itemTapped.PhoneNumber));

        }


        public void Navigate(object sender, EventArgs args)
        {
            Location itemTapped = (Location)((Button)sender).BindingContext;

            #region Analytics
            Analytics.TrackEvent("Location Navigation", new Dictionary<string, string>
                            {
                                {"LocationName", itemTapped.Name},
                                {"Method", "Location Menu"}
                            });

            #endregion



            // The platform's implementation is looked up at call time and given the address parts
            // for driving directions.
            DependencyService.Get<ElvaRa.Controls.IExternalMaps>().NavigateTo(itemTapped.Name, itemTapped.Street, itemTapped.City, itemTapped.State, itemTapped.Zip, "USA", "USA", NavigationType.Driving);


        }


        MainPage RootPage => Application.Current.MainPage as MainPage;
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the press, so the page stays and the menu opens.
            RootPage.IsPresented = true;
            return true;
        }
    }
}
