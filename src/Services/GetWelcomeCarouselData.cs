/*
 * Downloads the welcome carousel list from the API and replaces the copy stored in the local
 * RALVEVAN database. With internet access it blocks on a GET request, rewrites quoted null
 * spellings to JSON null and deserializes the list. It then calls CreateTable, deletes every
 * stored carousel row and saves each downloaded item. Errors are reported to App Center and the
 * method simply returns, so callers learn the outcome only from the table's contents.
 */
using ElvaRa.Helpers;
using ElvaRa.Models;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Xamarin.Essentials;

namespace ElvaRa.Services
{
    class GetWelcomeCarouselData
    {
        public static Database db;

        public static void start_get()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Format(AppResources.BRGAPI + "/api/welcomecarousel"));
                    request.Method = "GET";

                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();


                    Console.WriteLine(response.StatusCode);
                    Console.WriteLine(response.Server);

                    string content;

                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                        {
                            content = sr.ReadToEnd();
                            // Turns the quoted strings "Null", "null" and "NULL" into JSON null so
                            // those fields deserialize as null instead of as text; other casings
                            // are left as they are.
                            content = content.Replace("\"Null\"", "null").Replace("\"null\"", "null").Replace("\"NULL\"", "null");
                        }
                    }

                    List<WelcomeCarousel> carousel = JsonConvert.DeserializeObject<List<WelcomeCarousel>>(content);

                    // Each call opens a new Database and stores it in the public static db field,
                    // replacing any earlier instance; if the request fails first, db keeps its old
                    // value.
                    db = new Database("RALVEVAN");

                    db.CreateTable<WelcomeCarousel>();

                    // Deletion runs only after the download and parse succeed, so a failed request
                    // leaves the old rows, but a body of null empties the table before the loop
                    // throws.
                    db.DeleteAll<WelcomeCarousel>();

                    foreach (WelcomeCarousel carousel_item in carousel)
                    {
                          // Id is reset to 0 on every item, so the server's id values are not kept
                          // in the local table.
                          carousel_item.Id = 0;
                          db.SaveItem<WelcomeCarousel>(carousel_item);
                    }

                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Crashes.TrackError(new Exception("Couldn't get Welcome Carousel Data"));
                    return;
                }
            }
        }

    }
}
