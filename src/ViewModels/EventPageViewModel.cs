/*
 * Holds the event list for one date. It loads the list through GetScorpionData.start_getEvents
 * once on construction and again whenever the Refresh command runs.
 */
using System;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using ElvaRa.Models;
using ElvaRa.Services;

namespace ElvaRa.ViewModels
{
    class EventPageViewModel : BaseViewModel
    {
        public ObservableCollection<RALVEVANEvent> RALVEVANEvents { get; set; }
        public DateTime FilterDate { get; set; } = DateTime.Today;
        public Command Refresh { get; set; }

        public EventPageViewModel()
        {
            Refresh = new Command(refresh);
            refresh();
            
        }
        public void refresh()
        {
            // FilterDate starts at today. The list is replaced whole, so the change is raised by
            // hand.
            RALVEVANEvents = GetScorpionData.start_getEvents(FilterDate, 0);
            OnPropertyChanged("RALVEVANEvents");
            
        }



    }
}
