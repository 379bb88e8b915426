/*
 * Keeps an observable list of active allergies in step with the "Allergy" table. The constructor
 * loads the rows with IsActive = 1. The add, update and inactivate commands each change the list
 * and then save the same item to the database.
 */
using ElvaRa.Helpers;
using ElvaRa.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace ElvaRa.ViewModels
{
    public class MyAllergiesViewModel : BaseViewModel
    {
        public ObservableCollection<Allergy> Allergies { get; set; }
        public Command InActivateMed { get; set; }
        public Command AddMed { get; set; }
        public Command NotifyDatasetChanged { get; set; }

        public Command UpdateMed { get; set; }


        private readonly Database database;
        //Instantiate a new MyAllergiesViewModel
        public MyAllergiesViewModel()
        {
            database = new Database("Allergy");
            database.CreateTable<Allergy>();
            Allergies = new ObservableCollection<Allergy>();
            InActivateMed = new Command<Allergy>(inactivatemed);
            NotifyDatasetChanged = new Command(notifydatasetchanged);
            AddMed = new Command<Allergy>(addmed);
            // Only active rows are loaded, so allergies marked inactive stay stored but never
            // reach the list.
            var List = database.Query<Allergy>("Select * from Allergy where IsActive = 1");
            UpdateMed = new Command<Allergy>(updatemed);
            foreach (var val in List)
                Allergies.Add(val);
        }

        //Sets a med to InActive
        public void inactivatemed(Allergy Med)
        {
            database.CreateTable<Allergy>();
            // With one entry left, the list is emptied outright instead of being searched by Id.
            if (Allergies.Count == 1)
                Allergies.Clear();
            else
                Allergies.Remove(Allergies.Where(Meds => Meds.Id == Med.Id).FirstOrDefault());
            // Inactivating keeps the row and saves it with IsActive false, so the next load skips
            // it.
            Med.IsActive = false;
            database.SaveItem(Med);
            OnPropertyChanged("Allergies");
        }

        public void addmed(Allergy Med)
        {
            database.CreateTable<Allergy>();
            Allergies.Add(Med);
            database.SaveItem(Med);
            OnPropertyChanged("Allergies");
        }

        public void updatemed(Allergy Med)
        {
            database.CreateTable<Allergy>();
            // The entry is matched by Id; an Id not in the list makes i equal -1, and the
            // assignment throws ArgumentOutOfRangeException before anything is saved.
            var y = Allergies.Where(x => x.Id == Med.Id).FirstOrDefault();
            var i = Allergies.IndexOf(y);
            Allergies[i] = Med;
            database.SaveItem(Med);
            OnPropertyChanged("Allergies");
        }


        public void notifydatasetchanged()
        {
            OnPropertyChanged("Allergies");
        }

    }
}
