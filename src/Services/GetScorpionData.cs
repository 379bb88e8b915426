/*
 * Fetches event, news and physician lists over HTTP from the Scorpion endpoints under
 * AppResources.BRGAPI and turns the JSON bodies into observable collections. Each public method
 * first checks for internet access, then builds a GET URL with active=true and an optional top
 * count. It blocks on the response, logs the status and server to the console, reads the body and
 * deserializes it. Any exception is reported to App Center and turned into a null result, and so
 * is having no connection. Only the physician call changes the items after deserializing them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using ElvaRa.Models;
using ElvaRa.Helpers;
using Newtonsoft.Json;

namespace ElvaRa.Services
{
    class GetScorpionData
    {

        /// <summary>
        /// Built once, when the class is first used, from the API root; each method appends a path
        /// such as /Events.
        /// </summary>
        static string baseurl = AppResources.BRGAPI + "/api/Scorpion";
        public static Database db;

        /// <summary>
        /// Sends startdate at that day's midnight. A returnCount of 0 adds no limit; any other
        /// value, even a negative one, is appended as top, so 5 gives &amp;top=5.
        /// </summary>
        public static ObservableCollection<RALVEVANEvent> start_getEvents(DateTime startdate, int returnCount = 0)
        {
            HttpWebRequest request = null;
            // Without full internet access no request is made and null is returned, so callers
            // must handle null as well as an empty list.
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                try
                {
                    if (returnCount == 0)
                    {
                        // startdate.Date sets the time to midnight; it is sent in the sortable
                        // ISO 8601 form, which reads the same in every culture.
                        request = (HttpWebRequest)WebRequest.Create(string.Format(baseurl+"/Events?startdate="+Uri.EscapeDataString(startdate.Date.ToString("s", CultureInfo.InvariantCulture))+"&active=true"));
                    }
                    else
                    {
                        request = (HttpWebRequest)WebRequest.Create(string.Format(baseurl + "/Events?startdate=" + Uri.EscapeDataString(startdate.Date.ToString("s", CultureInfo.InvariantCulture)) + "&active=true&top=" + returnCount));
                    }
                    // GET is also HttpWebRequest's default method; setting it keeps the request
                    // explicit.
                    request.Method = "GET";

                    // GetResponse blocks the calling thread until the server answers; a 4xx or 5xx
                    // status throws WebException into the catch below.
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    // The status and server header are only written to the console; error statuses
                    // have already surfaced as exceptions.
                    Console.WriteLine(response.StatusCode);
                    Console.WriteLine(response.Server);

                    string content;

                    using (Stream stream = response.GetResponseStream())
                    {
                        // The body is decoded as UTF-8, though a byte-order mark can override
                        // this; the response's declared charset is not consulted.
                        using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                        {
                            content = sr.ReadToEnd();

                        }
                    }

                    // A body holding the JSON literal null gives a null collection rather than an
                    // empty one.
                    return JsonConvert.DeserializeObject<ObservableCollection<RALVEVANEvent>>(content);
                }
                catch (Exception ex)
                {
                    // The first call records the real exception with its stack; the second adds a
                    // fixed message naming the feed that failed.
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(new Exception("Couldn't get Scorpion Event Data"));
                    return null;
                }
            }
            return null;
        }

        public static ObservableCollection<RALVEVANNews> start_getNews(int returnCount = 0)
        {
            HttpWebRequest request = null;
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                try
                {
                    if (returnCount == 0)
                    {
                        // News takes no date filter; only the active flag and the optional count
                        // are sent.
                        request = (HttpWebRequest)WebRequest.Create(string.Format(baseurl + "/News?active=true"));
                    }
                    else
                    {
                        request = (HttpWebRequest)WebRequest.Create(string.Format(baseurl + "/News?active=true&top=" + returnCount));
                    }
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

                        }
                    }

                    return JsonConvert.DeserializeObject<ObservableCollection<RALVEVANNews>>(content);
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(new Exception("Couldn't get Scorpion News Data"));
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// RALVEVANOnly is sent as "True" or "False", from bool.ToString(). Null and empty-result
        /// rules match start_getEvents.
        /// </summary>
        public static ObservableCollection<RALVEVANPhysician> start_getPhysicians(bool RALVEVANOnly, int returnCount = 0)
        {
            HttpWebRequest request = null;
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                try
                {
                    if (returnCount == 0)
                    {
                        request = (HttpWebRequest)WebRequest.Create(string.Format(baseurl + "/Physicians?active=true&RALVEVANOnly="+RALVEVANOnly.ToString()));
                    }
                    else
                    {
                        request = (HttpWebRequest)WebRequest.Create(string.Format(baseurl + "/Physicians?active=true&RALVEVANOnly=" + RALVEVANOnly.ToString() + "&top=" + returnCount));
                    }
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
                        }
                    }

                    // If the body deserializes to null, the foreach below throws and the catch
                    // turns that into a null result.
                    ObservableCollection<RALVEVANPhysician> data = JsonConvert.DeserializeObject<ObservableCollection<RALVEVANPhysician>>(content);

                    foreach (RALVEVANPhysician physician in data)
                    {
                        // Null or empty picture URLs get a bundled placeholder image name, so
                        // image views still have a source.
                        if (physician.PictureURL == null || physician.PictureURL == "")
                        {
                            physician.PictureURL = "no_headshot_placeholder.jpg";
                        }
                        // Only the first run of ten digits is formatted, e.g. "5551234567" becomes
                        // "(555) 123-4567". Strings without ten consecutive digits, and a missing
                        // phone, are left unchanged.
                        if (physician.PPhone != null)
                            physician.PPhone = Regex.Replace(physician.PPhone, @"(\d{3})(\d{3})(\d{4})", "($1) $2-$3");
                    }

                    // Items were changed in place, so callers receive the placeholder and the
                    // formatted phone values.
                    return data;
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(new Exception("Couldn't get Scorpion Physician Data"));
                    return null;
                }
            }
            return null;
        }
    }
}
