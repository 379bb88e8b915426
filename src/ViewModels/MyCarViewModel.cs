/*
 * Tracks where the user's car is parked, keeping its coordinates in Preferences under ParkLatitude
 * and ParkLongitude, while PinCollection and myposition drive the map. The constructor restores a
 * saved spot or falls back to removeLocAsync. saveLoc reads a high-accuracy fix, stores it and
 * draws one pin. removeLocAsync clears the stored spot and recentres on a medium-accuracy fix.
 * Both device reads go through GetLocationAsync, which turns failures into null.
 */
using ElvaRa.Controls;
using ElvaRa.Models;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Location = ElvaRa.Models.Location;

namespace ElvaRa.ViewModels
{
    /// <summary>
    /// My Car View Model
    /// </summary>
    public class MyCarViewModel : BaseViewModel
    {
        /// <summary>
        /// These auto-properties send no notification when set, so changes are announced by hand
        /// through OnPropertyChanged.
        /// </summary>
        public bool isSaved { get; set; }
        public double Log { get; set; }
        public double Lat { get; set; }
        public string Description { get; set; }
        public Command RemoveLoc { get; set; }
        public Command SaveLoc { get; set; }
        public Command NavLoc { get; set; }
        public Command NotifyDatasetChanged { get; set; }
        public ObservableCollection<CustomPin> PinCollection { get; set; }
        public CustomPosition myposition { get; set; }

        // Create new instance of MyCar View Model
        public MyCarViewModel()
        {
            RemoveLoc = new Command(removeLocAsync);
            SaveLoc = new Command(saveLoc);
            NavLoc = new Command(navLoc);
            NotifyDatasetChanged = new Command(notifydatasetchanged);
            // Starting centre before any stored or device position is known; updatemap or
            // removeLocAsync replaces it.
            myposition = new CustomPosition(new Position(30.393710, -91.094789), .1);
            // Preferences.Get returns the given default when a key is missing, so reading back
            // exactly these defaults for both keys means no spot was saved.
            var Latitude = Preferences.Get("ParkLatitude", 30.393710);
            var Longitude = Preferences.Get("ParkLongitude", -91.094789);
            if (Latitude == 30.393710 & Longitude == -91.094789)
            {
                isSaved = false;
                // Not awaited: the constructor returns while the location request is still
                // running, and the map centre arrives later through the myposition notification.
                removeLocAsync();
            }
            else
            {
                isSaved = true;
                Log = Longitude;
                Lat = Latitude;
                updatemap(Latitude, Longitude);
            }
            // Lat and Log are only set in the saved branch, so here they print 0 when nothing is
            // stored.
            System.Console.WriteLine("Latitude: " + Lat.ToString() + ", " + "Longitude: " + Log.ToString());
        }

        //Update car location on map
        private void updatemap(double lat, double log)
        {
            // A new collection instance is bound each time, which is why PinCollection itself is
            // announced afterwards rather than relying on collection change events.
            PinCollection = new ObservableCollection<CustomPin>();
            var newposition = new CustomPosition(new Position(lat, log), 0.1);
            myposition = newposition;
            var pin = new CustomPin
            {
                Label = "Your Car",
                Type = PinType.Generic,
                Position = newposition.Position,
                Address = "Hospital Parking Lot",
                location = new Location { Name = "Your Car", Street = "Hospital Parking Lot",
                City = "Example City", State = " XX", Zip = "00000", Latitude = newposition.Position.Latitude,
                    Longitude = newposition.Position.Longitude, Id = 0
                }
            };
            PinCollection.Add(pin);
            OnPropertyChanged("PinCollection");
            OnPropertyChanged("myposition");
        }

        //Save current location of car
        public async void saveLoc()
        {
            // No fix, or a failed request, leaves the previous saved state and preferences
            // untouched.
            var location = await GetLocationAsync(GeolocationAccuracy.High);

            if (location != null)
            {
                isSaved = true;
                // Stored as doubles, so the constructor's Preferences.Get calls with double
                // defaults read them back on the next start.
                Preferences.Set("ParkLatitude", location.Latitude);
                Preferences.Set("ParkLongitude", location.Longitude);
                System.Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
                // Log and Lat hold this fix, which is what navLoc navigates to.
                Log = location.Longitude;
                Lat = location.Latitude;
                updatemap(Lat, Log);
                OnPropertyChanged("Log");
                OnPropertyChanged("Lat");
                OnPropertyChanged("isSaved");
            }
        }

        //Remove Location
        public async void removeLocAsync()
        {
            // The preferences are removed before awaiting the device, so the spot is cleared even
            // if the location request fails; Lat and Log keep their previous values.
            isSaved = false;
            Preferences.Remove("ParkLatitude");
            Preferences.Remove("ParkLongitude");
            OnPropertyChanged("Log");
            OnPropertyChanged("Lat");
            OnPropertyChanged("isSaved");
            PinCollection = new ObservableCollection<CustomPin>();
            var location = await GetLocationAsync(GeolocationAccuracy.Medium);
            // Without a fix, or when the request fails, the map keeps its previous centre.
            if (location != null)
                myposition = new CustomPosition(new Position(location.Latitude, location.Longitude), 1);
            OnPropertyChanged("myposition");
            OnPropertyChanged("PinCollection");
        }

        /// <summary>
        /// The device's position, or null when it has no fix or the request fails (permission
        /// denied, location off); a failure is reported.
        /// </summary>
        private static async Task<Xamarin.Essentials.Location> GetLocationAsync(GeolocationAccuracy accuracy)
        {
            try
            {
                return await Geolocation.GetLocationAsync(new GeolocationRequest(accuracy));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }

        // Navigate to current car location
        public void navLoc()
        {
            // Launch maps flyout
            DependencyService.Get<IExternalMaps>().NavigateTo("Your Car",
                          Lat,
                          Log,
                          NavigationType.Default);
        }


        // Notify viewmodels of changes
        public void notifydatasetchanged()
        {
            // Raises notifications for the current values without changing them, so the view
            // rereads them.
            OnPropertyChanged("Log");
            OnPropertyChanged("Lat");
            OnPropertyChanged("isSaved");
        }
    }
}
