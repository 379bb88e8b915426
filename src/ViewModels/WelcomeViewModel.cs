/*
 * Feeds the home screen: the constructor opens the local "RALVEVAN" database and builds a fixed
 * menu of six entries, and refresh loads the welcome carousel from that database plus events, news
 * and physicians from remote calls. Each remote list that comes back null is replaced by a
 * one-item list holding an empty placeholder, with the matching hasEvents, hasNews or
 * hasPhysicians flag set false so bindings can tell the placeholder from real data. refresh also
 * triggers a survey-rating fetch first.
 */
using ElvaRa.Helpers;
using ElvaRa.Models;
using ElvaRa.Services;
using ElvaRa.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ElvaRa.ViewModels
{
    public class WelcomeViewModel : BaseViewModel
    {
        // Database
        readonly Database database;

        #region List Of HomeMenuItems
        /// <summary>
        /// Filled once in the constructor and never announced, so it is read as built.
        /// </summary>
        public List<HomeMenuItem> menuItems { get; set; }
        #endregion

        #region List of WelcomeCards
        public ObservableCollection<WelcomeCarousel> WelcomeCarousels { get; set; }
        #endregion

        #region List Of Physician
        public ObservableCollection<RALVEVANPhysician> RALVEVANPhysicians { get; set; }
        #endregion

        #region List Of Events
        public ObservableCollection<RALVEVANEvent> RALVEVANEvents { get; set; }
        #endregion

        #region List Of News

        public ObservableCollection<RALVEVANNews> RALVEVANNews { get; set; }
        #endregion


        #region Commands
        public Command Refresh { get; set; }
        /// <summary>
        /// Plain properties; refresh raises their change notices by hand.
        /// </summary>
        public bool hasPhysicians { get; set; }
        public bool hasEvents { get; set; }
        public bool hasNews { get; set; }
        #endregion


        // Constructor
        public WelcomeViewModel()
        {
            database = new Database("RALVEVAN");
            Refresh = new Command(refresh);

            //Fill Main Menu
            menuItems = new List<HomeMenuItem>
            {
                new HomeMenuItem()
                {
                // Each entry's Visible is the string "true" rather than a bool.
                Id = MenuItemType.Providers,
                Title="FIND A PROVIDER",
                Icon="Find_A_Doctor_icon.png",
                Visible = "true",
                TextColor = "Black"
                },
                new HomeMenuItem()
                {
                Id = MenuItemType.WaitTimes,
                Title="EXPRESS CARE WAIT TIMES",
                Icon="wait_times_icon.png",
                Visible = "true",
                TextColor = "Black"
                },
                new HomeMenuItem()
                {
                Id = MenuItemType.DesktopWeb,
                Title="PAY MY BILL",
                Icon="bill_pay_icon_blue.png",
                Visible = "true",
                TextColor = "Black"
                },
                new HomeMenuItem()
                {
                Id = MenuItemType.MyPrescriptions,
                Title="MY MEDICATIONS",
                Icon="my_medications_icon.png",
                Visible = "true",
                TextColor = "Black"
                },
                new HomeMenuItem()
                {
                Id = MenuItemType.Locations,
                Title="LOCATIONS",
                Icon="Map_Directions_icon.png",
                Visible = "true",
                TextColor = "Black"
                },
                new HomeMenuItem()
                {
                Id = MenuItemType.Portal,
                Title="MY HEALTH PROFILE",
                Icon="my_health_profile.png",
                Visible = "true",
                TextColor = "Black"
                },
            };
        }

        /// <summary>
        /// Calls the remote fetches one after another on the caller's thread, announcing each list
        /// as it is set.
        /// </summary>
        public void refresh()
        {
            // Its result is not used here.
            GetParagonData.start_GetSurveyRating();

            //
            //Get List Of Welcome Cards
            //
            WelcomeCarousels = new ObservableCollection<WelcomeCarousel>();
            // Ensures the table exists before it is read.
            database.CreateTable<WelcomeCarousel>();
            var slides = database.GetItems<WelcomeCarousel>();

            // With no stored slides, one built-in welcome slide using a bundled offline image is
            // shown instead.
            if (slides.Count() == 0)
            {
                slides = new List<WelcomeCarousel>(){
                new WelcomeCarousel {Title = "Welcome", Description="Access medical records, schedule appointments and message your doctor from your patient portal, anytime!", ImageURL = "OfflineSlide.jpg"  }
                };
            }

            // Items are added to the new collection created above, so old slides never mix with
            // new ones.
            foreach (WelcomeCarousel item in slides)
            {
                WelcomeCarousels.Add(item);
            }
            OnPropertyChanged("WelcomeCarousels");

            //
            //Get List Of Events
            //
            // Asks for three events starting today.
            RALVEVANEvents = GetScorpionData.start_getEvents(DateTime.Today, 3);
            // A null fetch gives hasEvents false and a single empty RALVEVANEvent, so the list
            // still has one item to bind; any non-null result, empty included, sets hasEvents
            // true.
            if (RALVEVANEvents == null){ hasEvents = false; OnPropertyChanged("hasEvents"); RALVEVANEvents = new ObservableCollection<RALVEVANEvent>() { new RALVEVANEvent() }; } 
            else { hasEvents = true; OnPropertyChanged("hasEvents"); }
            OnPropertyChanged("RALVEVANEvents");
            
            //
            //Get List of News
            //
            // Five news items; the same null handling as events applies.
            RALVEVANNews = GetScorpionData.start_getNews(5);
            if (RALVEVANNews == null) { hasNews = false; OnPropertyChanged("hasNews"); RALVEVANNews = new ObservableCollection<RALVEVANNews>() { new RALVEVANNews() }; } else { hasNews = true; OnPropertyChanged("hasNews"); }
            OnPropertyChanged("RALVEVANNews");
            
            //
            //Get List Of Providers
            //
            // Shuffle is called before the null check and hands a null from the fetch on, so the
            // fallback below still catches it.
            RALVEVANPhysicians = GetScorpionData.start_getPhysicians(true, 0).Shuffle();
            // Any non-null result, even an empty list, counts as having physicians.
            if (RALVEVANPhysicians == null) { hasPhysicians = false; OnPropertyChanged("hasPhysicians"); RALVEVANPhysicians = new ObservableCollection<RALVEVANPhysician>() { new RALVEVANPhysician() }; } else { hasPhysicians = true; OnPropertyChanged("hasPhysicians"); }
            OnPropertyChanged("RALVEVANPhysicians");
        }
    }
}
