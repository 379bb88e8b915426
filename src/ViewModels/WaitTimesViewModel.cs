using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ElvaRa.Models;
using ElvaRa.Services;
using Xamarin.Forms;


namespace ElvaRa.ViewModels
{
    /// <summary>
    /// Shows express-care wait times. The list starts empty until UpdateList runs.
    /// </summary>
    public class WaitTimesViewModel : ViewModels.BaseViewModel
    {

        #region ExpressCareList
        public ObservableCollection<ExpressCare> ExpressCareList { get; set; }
        #endregion

        #region Commands
        public Command UpdateList { get; set; }
        #endregion



        // Constructor
        public WaitTimesViewModel()
        {
            ExpressCareList = new ObservableCollection<ExpressCare>();
            UpdateList = new Command(updatelist);
        }

        public void updatelist()
        {
            // Fetched in the background, after the locations the wait times are joined to; the
            // whole collection is replaced and then announced.
            Task.Run(async () =>
            {
                GetLocationData.start_get();
                ExpressCareList = await GetLocationData.start_getWaitTimes();
                OnPropertyChanged("ExpressCareList");
            });
        }
    }
}
