/*
 * Shows one Location taken from the page's BindingContext, logs an App Center event when the page
 * appears, and turns taps into external actions: a driving route through the platform's
 * IExternalMaps service, or a phone call through a tel: URI. Each handler reads its Location from
 * the tapped control's own BindingContext, so the XAML must bind each Button or ImageButton to a
 * Location.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using ElvaRa.Models;
using ElvaRa.Controls;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationDetailPage : ContentPage
    {
        public LocationDetailPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // BindingContext must already be a Location when the page appears, or this cast
            // throws.
            Location location = (Location)BindingContext;

            Analytics.TrackEvent("Location Detail Page Visited", new Dictionary<string, string> { { "LocationName", location.Name } });

            base.OnAppearing();
        }

        public void Navigate(object sender, EventArgs args)
        {
            Button button = (Button)sender;

            var item = (Location)button.BindingContext;

            Analytics.TrackEvent("Location Navigation", new Dictionary<string, string> { { "LocationName", item.Name }, { "Method", "Location Detail" } });

            // Looks up the platform maps service at call time, with both country values fixed to
            // USA.
            DependencyService.Get<IExternalMaps>().NavigateTo(
                 item.Name,
                 item.Street,
                 item.City,
                 item.State,
                 item.Zip,
                 "USA",
                 "USA",
                 NavigationType.Driving);
        }

        public void Dial(object sender, EventArgs args)
        {
            Button button = (Button)sender;

            var item = (Location)button.BindingContext;
            // Puts the stored phone number unchanged after the tel: scheme.
            Device.OpenUri(new Uri("tel:" + item.PhoneNumber));
        }

        public void Dial2(object sender, EventArgs args)
        {
            // Works like Dial but expects an ImageButton sender, so any other control type makes
            // this cast throw.
            ImageButton button = (ImageButton)sender;

            var item = (Location)button.BindingContext;
            Device.OpenUri(new Uri("tel:" + item.PhoneNumber));
        }

        public void Dialnew(object sender, EventArgs args)
        {
            Button button = (Button)sender;

            var item = (Location)button.BindingContext;
            // Calls the new-patient number rather than the general PhoneNumber.
            Device.OpenUri(new Uri("tel:" + item.NewPatientPhoneNumber));
        }


        public void Dialnew2(object sender, EventArgs args)
        {
            ImageButton button = (ImageButton)sender;

            var item = (Location)button.BindingContext;
            Device.OpenUri(new Uri("tel:" + item.NewPatientPhoneNumber));
        }
    }
}
