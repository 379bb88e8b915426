using ElvaRa.Models;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElvaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsDetailPage : ContentPage
    {
        public NewsDetailPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // The cast requires BindingContext to be a RALVEVANNews set before the page appears;
            // null or another type throws here before base.OnAppearing runs.
            Analytics.TrackEvent("News Detail Page Visited", new Dictionary<string, string> {
                { "ArticleName",  ((RALVEVANNews)BindingContext).ArticleName} });
            base.OnAppearing();
        }
    }
}
