/*
 * Holds the physician list for a provider search page: refresh fetches the full list into
 * RALVEVANPhysiciansAll, and searchchanged derives the shown RALVEVANPhysicians from it by
 * FilterString, sorted by name. The constructor runs refresh once, so the fetch happens while the
 * view model is being built, and only the filtered collection raises a change notice.
 */
using ElvaRa.Models;
using ElvaRa.Services;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System.Linq;

namespace ElvaRa.ViewModels
{
    class ProviderPageViewModel : BaseViewModel
    {
        // Properties
        public ObservableCollection<RALVEVANPhysician> RALVEVANPhysicians { get; set; }
        /// <summary>
        /// Unfiltered source list; it raises no change notice, so bindings should use
        /// RALVEVANPhysicians.
        /// </summary>
        public ObservableCollection<RALVEVANPhysician> RALVEVANPhysiciansAll { get; set; }
        /// <summary>
        /// Plain property with no notice; callers set it and then run SearchChanged to apply it.
        /// </summary>
        public string FilterString { get; set; }

        //Commands
        public Command Refresh { get; set; }
        public Command SearchChanged { get; set; }

        //Constructor
        public ProviderPageViewModel()
        {
            Refresh = new Command(refresh);
            SearchChanged = new Command(searchchanged);

            refresh();
        }

        public void refresh()
        {
            RALVEVANPhysiciansAll = new ObservableCollection<RALVEVANPhysician>();
            // The empty collection created just above is replaced by this result, and kept when
            // the fetch gives none (offline or failed).
            RALVEVANPhysiciansAll = GetScorpionData.start_getPhysicians(false, 0) ?? RALVEVANPhysiciansAll;
            // Re-applies the current filter so the shown list follows the new data.
            searchchanged();
        }

        /// <summary>
        /// Builds a new shown collection from the full list on each call; for example, filter "new"
        /// matches a city "Newport" but not "Lake Newport", while a name containing "new" anywhere
        /// still matches.
        /// </summary>
        public void searchchanged()
        {
            // A null or empty filter shows every physician, ordered by name.
            if (FilterString == null || FilterString == "")
            {
                RALVEVANPhysicians = new ObservableCollection<RALVEVANPhysician>(RALVEVANPhysiciansAll.OrderBy(i => i.PhysicianName));
            }
            else
            {
                // Case-insensitive match: name, specialty and address lines match anywhere, while
                // city and state match only as a prefix. A missing field matches nothing.
                RALVEVANPhysicians = new ObservableCollection<RALVEVANPhysician>((from _physicians in RALVEVANPhysiciansAll
                                 where (_physicians.PhysicianName ?? "").ToUpper().Contains(FilterString.ToUpper()) ||
                                        (_physicians.PrimarySpecialtiesBoardCertified ?? "").ToUpper().Contains(FilterString.ToUpper()) ||
                                        (_physicians.PAddress1 ?? "").ToUpper().Contains(FilterString.ToUpper()) ||
                                        (_physicians.PAddress2 ?? "").ToUpper().Contains(FilterString.ToUpper()) ||
                                        (_physicians.PCity ?? "").ToUpper().StartsWith(FilterString.ToUpper()) ||
                                        (_physicians.PState ?? "").ToUpper().StartsWith(FilterString.ToUpper())
                                        select _physicians).OrderBy(i => i.PhysicianName));
            }

            // Raised once for either branch, because a new collection instance replaces the old
            // one rather than being edited in place.
            OnPropertyChanged("RALVEVANPhysicians");
        }
    }
}
