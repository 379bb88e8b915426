/*
 * Backs a settings page: it loads and stores a parking-notification switch in the application's
 * property store, builds a version label from the platform's version service, and offers
 * ConnectCommand to fetch a device identifier from OneSignal on iOS or from App Center elsewhere.
 */
using Xamarin.Forms;
using ElvaRa.Models;
using ElvaRa.Helpers;
using ElvaRa.Controls;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using System;
using Com.OneSignal;
using Com.OneSignal.Abstractions;

namespace ElvaRa.ViewModels
{
    class SettingsViewModel : BaseViewModel
    {
        // Properties
        public bool ParkingNotificationsEnabled { get; set; }

        //Commands
        public Command ToggleChanged { get; set; }
        public string VersionString { get; set; }
        public string DeviceID { get; set; }

        //Constructor
        public SettingsViewModel()
        {
            ToggleChanged = new Command(togglechanged);


            // Defaults to enabled when no value has been stored yet.
            if (Application.Current.Properties.ContainsKey("ParkingNotificationsEnabled")) { ParkingNotificationsEnabled = (bool)Application.Current.Properties["ParkingNotificationsEnabled"]; }
            else { ParkingNotificationsEnabled = true; }

            // Reads the version and build as, for example, "RALVEVAN Mobile Version: 2.1 (45)".
            VersionString = "RALVEVAN Mobile Version: " + DependencyService.Get<IAppVersion>().GetVersion() + " (" + DependencyService.Get<IAppVersion>().GetBuild().ToString() + ")";
            ConnectCommand = new Command(async () =>
            {

                // Any platform other than iOS, such as Android, uses the App Center install id
                // instead.
                if (Device.RuntimePlatform == "iOS")
                {
                    var deviceState = await OneSignal.Current.IdsAvailableAsync();
                    DeviceID = deviceState.PlayerId;
                }
                else
                {
                    var installId = await Microsoft.AppCenter.AppCenter.GetInstallIdAsync();
                    DeviceID = installId.ToString();
                }

                // DeviceID is a plain property, so the view learns of the new value only through
                // this notice.
                OnPropertyChanged("DeviceID");
            });
        }

        public void togglechanged()
        {
            // Saves the current switch value under the same key the constructor reads.
            Application.Current.Properties["ParkingNotificationsEnabled"] = ParkingNotificationsEnabled;
        }

        public Command ConnectCommand { get; private set; }
    }
}
