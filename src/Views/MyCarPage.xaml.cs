/*
 * Tracks analytics events when the page appears and when navigate or save is clicked, and forwards
 * each button click to a parameterless command on the MyCarViewModel in BindingContext. The back
 * button sets the root page's IsPresented instead of leaving the page.
 */
using ElvaRa.Controls;
using ElvaRa.Models;
using ElvaRa.ViewModels;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyCarPage : ContentPage
    {
        public MyCarPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            Analytics.TrackEvent("My Car Page Visited");

            base.OnAppearing();
        }

        private void Nav_Button_Clicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Navigate To Car Clicked", new Dictionary<string, string> { { "Method", "Parking Page" } });

            // BindingContext must already be a MyCarViewModel before any click, since the as-cast
            // gives null otherwise.
            var mapVM = BindingContext as MyCarViewModel;
            mapVM.NavLoc.Execute(null);
        }

        private void Save_Button_Clicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Save Parking Location Clicked", new Dictionary<string, string> { { "Method", "Parking Page" } });

            var mapVM = BindingContext as MyCarViewModel;
            mapVM.SaveLoc.Execute(null);
        }

        /// <summary>
        /// Unlike the other two handlers, removal tracks no analytics event.
        /// </summary>
        private void Remove_Button_Clicked(object sender, EventArgs e)
        {
            var mapVM = BindingContext as MyCarViewModel;
            mapVM.RemoveLoc.Execute(null);
        }

        /// <summary>
        /// Null unless the application's current main page is a MainPage.
        /// </summary>
        MainPage RootPage { get => Application.Current.MainPage as MainPage; }

        protected override bool OnBackButtonPressed()
        {
            RootPage.IsPresented = true;
            // Returning true consumes the back press, so the page is not popped.
            return true;
        }
    }
}
