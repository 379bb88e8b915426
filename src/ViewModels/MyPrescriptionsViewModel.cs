/*
 * Keeps an observable list of active prescriptions in step with the "Prescription" table, plus a
 * list of drug name suggestions for search. repopulatelist rebuilds the list from rows with
 * IsActive = 1 and runs at construction. The add, update and inactivate commands change the list
 * and save the same item. Inactivating also cancels the prescription's local notification.
 */
using ElvaRa.Controls;
using ElvaRa.Helpers;
using ElvaRa.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace ElvaRa.ViewModels
{
    /// <summary>
    /// My Prescriptions View Model - Contains commands and methods for editing, adding, inactivating and repopulating prescriptions
    /// </summary>
    public class MyPrescriptionsViewModel : BaseViewModel
    {
        public ObservableCollection<Prescription> Prescriptions { get; set; }
        public Command InActivateMed { get; set; }
        public Command AddMed { get; set; }
        public Command UpdateMed { get; set; }
        public Command NotifyDatasetChanged { get; set; }
        /// <summary>
        /// updatesearchlist replaces this list whole rather than editing it, so bindings learn of
        /// it only through the Drugs notification.
        /// </summary>
        public List<string> Drugs { get; set; } = new List<string>();
        public Command RepopulateList { get; set; }
        public Command UpdateSearchList { get; set; }

        private readonly Database database;

        /// <summary>
        /// Create new instance of My Prescriptions view model
        /// </summary>
		public MyPrescriptionsViewModel()
        {
            database = new Database("Prescription");
            database.CreateTable<Prescription>();
            Prescriptions = new ObservableCollection<Prescription>();
            InActivateMed = new Command<Prescription>(inactivatemed);
            NotifyDatasetChanged = new Command(notifydatasetchanged);
            RepopulateList = new Command(repopulatelist);
            UpdateSearchList = new Command<List<string>>(updatesearchlist);
            AddMed = new Command<Prescription>(addmed);
            UpdateMed = new Command<Prescription>(updatemed);
            repopulatelist();
        }

        // Update search suggestions list
        public void updatesearchlist(List<string> list)
        {
            Drugs = list;
            OnPropertyChanged("Drugs");
        }

        // set a medication to inactive
        public void inactivatemed(Prescription Med)
        {
            database.CreateTable<Prescription>();
            if (Prescriptions.Count == 1)
                Prescriptions.Clear();
            else    
                Prescriptions.Remove(Prescriptions.Where(Meds => Meds.Id == Med.Id).FirstOrDefault());
            // The row is kept and saved with IsActive false, so repopulatelist leaves it out.
            Med.IsActive = false;
            database.SaveItem(Med);
            // Any local notification scheduled under this Id is cancelled, since the prescription
            // leaves the active list.
            DependencyService.Get<ILocalNotifications>().Cancel(Med.Id);
            OnPropertyChanged("Prescriptions");
        }

        // Add new med
        public void addmed(Prescription Med)
        {
            database.CreateTable<Prescription>();
            Prescriptions.Add(Med);
            database.SaveItem(Med);
            OnPropertyChanged("Prescriptions");
        }

        // Update med
        public void updatemed(Prescription Med)
        {
            database.CreateTable<Prescription>();
            // The entry is matched by Id; an Id not in the list gives i = -1, and the indexer
            // throws before anything is saved.
            var y = Prescriptions.Where(x => x.Id == Med.Id).FirstOrDefault();
            var i = Prescriptions.IndexOf(y);
            // The incoming edit takes hasReminder from the stored entry, so an edit cannot change
            // the reminder flag and the saved row keeps it.
            Med.hasReminder = Prescriptions[i].hasReminder;
            Prescriptions[i] = Med;
            database.SaveItem(Med);
            OnPropertyChanged("Prescriptions");
        }

        // Notify Viewmodels of updates
        public void notifydatasetchanged()
        {
            OnPropertyChanged("Prescriptions");
        }

        //Repopulate list
        public void repopulatelist()
        {
            // Clearing first means rows inactivated elsewhere drop out, and no row is added twice
            // on repeated calls.
            Prescriptions.Clear();
            var List = database.Query<Prescription>("Select * from Prescription where IsActive = 1");
            foreach (var val in List)
                Prescriptions.Add(val);
            OnPropertyChanged("Prescriptions");
        }
    }
}
