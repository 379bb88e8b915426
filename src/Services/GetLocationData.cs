/*
 * Mirrors location data into the local "RALVEVAN" database and looks up wait times against it.
 * start_get blocks while it downloads every location, turns quoted null strings into JSON nulls,
 * then empties the Location table and refills it. start_getWaitTimes downloads wait-time entries
 * and pairs each one with a stored location through Identifier, so start_get has to have filled
 * the table first. Both methods assign the shared static db field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ElvaRa.Helpers;
using ElvaRa.Models;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Location = ElvaRa.Models.Location;


namespace ElvaRa.Services
{
    class GetLocationData
    {
        /// <summary>
        /// Already ends in "/api/location". start_get requests this URL as it is, and
        /// start_getWaitTimes appends "/waittimes".
        /// </summary>
        private static string baseurl = $"{AppResources.BRGAPI}/api/location";

        public static Database db;



        /// <summary>
        /// Blocks the calling thread and returns nothing. Callers learn of a failure only through
        /// the Crashes report, and the table is left as it was unless the failure comes after
        /// DeleteAll.
        /// </summary>
        public static void start_get()
        {
            System.Diagnostics.Debug.WriteLine(Connectivity.NetworkAccess);
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    
                    string contents;
                    var request = (HttpWebRequest)WebRequest.Create(string.Format($"{baseurl}"));

                    request.Method = "GET";

                    // HttpWebRequest throws a WebException for an error status. The catch below
                    // handles it, so the table is not touched.
                    var response = (HttpWebResponse)request.GetResponse();

                    Console.WriteLine(response.StatusCode);
                    Console.WriteLine(response.Server);
                    using (var stream = response.GetResponseStream())
                    {
                        contents = new System.IO.StreamReader(stream, Encoding.UTF8).ReadToEnd();
                        // Turns the quoted strings "Null", "null" and "NULL" into JSON null, so
                        // they deserialize as missing values instead of text. For example,
                        // "ListOrder":"NULL" becomes "ListOrder":null.
                        contents = contents.Replace("\"Null\"", "null").Replace("\"null\"", "null").Replace("\"NULL\"", "null");
                    }
                    List<Location> locations = JsonConvert.DeserializeObject<List<Location>>(contents);
                    db = new Database("RALVEVAN");
                    db.CreateTable<Location>();
                    db.DeleteAll<Location>();

                    foreach (Location item in locations)
                    {
                        // The server Id is kept in Identifier, the column start_getWaitTimes
                        // queries, before Id is cleared. This order matters.
                        item.Identifier = item.Id;
                        item.Id = 0;
                        // A location with no ListOrder gets 999. For example, entries ordered 1, 2
                        // and null are stored as 1, 2 and 999.
                        if (item.ListOrder == null)
                        {
                            item.ListOrder = 999;
                        }
                        db.SaveItem<Location>(item);
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Crashes.TrackError(new Exception("Couldn't get RALVEVAN Location Data"));

                }
            }

        }
        /// <summary>
        /// Attaches to each wait-time entry the stored Location whose Identifier matches its
        /// LocationID, so the location table has to be filled before this runs; an entry with no
        /// stored location is left out. Returns null when offline or on any failure.
        /// </summary>
        public async static Task<ObservableCollection<ExpressCare>> start_getWaitTimes()
        {
            System.Diagnostics.Debug.WriteLine(Connectivity.NetworkAccess);
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    HttpClient client = new HttpClient();
                    var request = new HttpRequestMessage(HttpMethod.Get, string.Format($"{baseurl}/waittimes"));

                    HttpResponseMessage response = await client.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        System.Diagnostics.Debug.WriteLine(response.Content.ReadAsStringAsync().Result);

                        ObservableCollection<ExpressCare> CareResults = JsonConvert.DeserializeObject<ObservableCollection<ExpressCare>>(response.Content.ReadAsStringAsync().Result);

                        foreach(ExpressCare care in CareResults)
                        {

                            db = new Database("RALVEVAN");
                            db.CreateTable<Location>();
                            // A LocationID that isn't an integer throws here, and the whole call
                            // returns null instead of a partial list.
                            long locationId = Convert.ToInt64(care.LocationID, CultureInfo.InvariantCulture);
                            // An entry whose location isn't stored gets none, and is left out of
                            // the results below.
                            List<Location> location = db.Query<Location>("Select * from Location where Identifier =" + locationId.ToString(CultureInfo.InvariantCulture));
                            care.location = location.FirstOrDefault();
                        }  
                            // Only entries that found a stored location are returned.
                            return new ObservableCollection<ExpressCare>(CareResults.Where(care => care.location != null));
                    }

                    else
                    {
                        System.Diagnostics.Debug.WriteLine(response);
                    }



                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Crashes.TrackError(new Exception("Couldn't get WaitTime results"));

                }
            }
            // Null means offline, a non-success status or a caught exception, so a caller must
            // tell null apart from an empty collection.
            return null;
        }
    }
}
