/*
 * Loads every Location row from the local database, ordered by ListOrder, into a list and builds a
 * matching map pin for each row. Both collections therefore share the same order.
 */
using System;
using ElvaRa.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using ElvaRa.Models;
using System.Collections.ObjectModel;
using ElvaRa.Controls;

namespace ElvaRa.ViewModels
{
    public class LocationViewModel : BaseViewModel
    {
        readonly Database database;

        public ObservableCollection<Location> Locations { get; set; }
        public ObservableCollection<CustomPin> PinCollection { get; set; }
        public LocationViewModel()
        {
            database = new Database("RALVEVAN");
            database.CreateTable<Location>();

            Locations = new ObservableCollection<Location>();
            PinCollection = new ObservableCollection<CustomPin>();
            foreach (Location l in database.Query<Location>("Select * from Location Order By ListOrder asc"))
            {
                Locations.Add(l);

                // The pin address reads "Street City, State, Zip", with no comma between street
                // and city. Latitude and Longitude are cast to double for Position.
                string address = l.Street + " " + l.City + ", " + l.State + ", " + l.Zip;
                Position pos = new Position((double)l.Latitude, (double)l.Longitude);
                CustomPin pin = new CustomPin
                {
                    Address = address,
                    Label = l.Name,
                    Type = PinType.SearchResult,
                    Position = pos,
                };
                // The pin keeps a reference to the Location row it was built from.
                pin.location = l;
                PinCollection.Add(pin);
            }
        }
    }
}
