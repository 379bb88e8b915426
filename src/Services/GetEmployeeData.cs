/*
 * Sends employee credentials to a web API and mirrors two directories into the local "RALVEVAN"
 * database. start_validateEmployeeAsync posts the username and password and saves them to
 * SecureStorage only when the reply is "true". The two directory methods read those saved values
 * back, so they return false without sending anything until a validation has succeeded. On a
 * successful reply, each directory method passes the JSON body to its Update method, which empties
 * a table and refills it. Every async method returns false when offline or on any exception, and
 * reports exceptions to App Center Crashes.
 */
using ElvaRa.Helpers;
using ElvaRa.Models;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace ElvaRa.Services
{
    class GetEmployeeData
    {
        /// <summary>
        /// Read once, when the type is first used. Each method appends its own "/api/paragon/..."
        /// path to it.
        /// </summary>
        private static string baseurl = $"{AppResources.BRGAPI}";

        /// <summary>
        /// Shared by both Update methods and replaced by a new Database on each call, so it holds
        /// whichever one ran last.
        /// </summary>
        public static Database db;
        /// <summary>
        /// Returns true only when the response body is exactly the text "true". The status code is
        /// not checked, and a body such as "True", " true" or a JSON-quoted "\"true\"" gives false.
        /// </summary>
        public async static Task<bool> start_validateEmployeeAsync(string Username, string Password)
        {
            System.Diagnostics.Debug.WriteLine(Connectivity.NetworkAccess);
            // Without internet access, no request is sent and the method falls through to return
            // false.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                
                        HttpClient client = new HttpClient();
                        var request = new HttpRequestMessage(HttpMethod.Post, string.Format($"{baseurl}/api/paragon/ValidateEmployee"));
                        // The same {username, password} JSON body is sent by both directory
                        // methods.
                        request.Content = new StringContent(
                            JsonConvert.SerializeObject(new { username = Username, password = Password, }),
                            encoding: Encoding.UTF8,
                            mediaType: "application/json"
                        );

                        HttpResponseMessage response = await client.SendAsync(request);

                        System.Diagnostics.Debug.WriteLine(response.Content.ReadAsStringAsync().Result);
                        String responsestring = response.Content.ReadAsStringAsync().Result;
                        if (responsestring == "true")
                        {
                            // Credentials are stored only after a successful check, so a failed
                            // attempt leaves any earlier stored pair in place.
                            await SecureStorage.SetAsync("Employeeusername", Username);
                            await SecureStorage.SetAsync("Employeepassword", Password);
                            return true;
                        }


                    

                }
                catch (Exception ex)
                {
                    // Two errors are reported: the actual exception, then a fixed message naming
                    // the operation.
                    Crashes.TrackError(ex);
                    Crashes.TrackError(new Exception("Couldn't get validate employee"));

                }
            }
            // Reached when offline, when the reply isn't "true", or after a caught exception.
            return false;
        }
        /// <summary>
        /// Returns false without a request if either stored value is missing.
        /// </summary>
        public async static Task<bool> start_getCorpDirectoryAsync()
        {
            System.Diagnostics.Debug.WriteLine(Connectivity.NetworkAccess);
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    
                    var username = await SecureStorage.GetAsync("Employeeusername");
                    var password = await SecureStorage.GetAsync("Employeepassword");
                    if (username != null && password != null)
                    {
                        HttpClient client = new HttpClient();
                        var checkrequest = new HttpRequestMessage(HttpMethod.Post, string.Format($"{baseurl}/api/paragon/CorpDirectory"));
                        checkrequest.Content = new StringContent(
                            JsonConvert.SerializeObject(new { username = username, password = password, }),
                            encoding: Encoding.UTF8,
                            mediaType: "application/json"
                        );
                        HttpResponseMessage response = await client.SendAsync(checkrequest);

                        // A non-success status is only logged, and the method then returns false
                        // at the end.
                        if (response.IsSuccessStatusCode)
                        {
                            System.Diagnostics.Debug.WriteLine(response.Content.ReadAsStringAsync().Result);
                            // Runs inside the try, so a body that fails to deserialize or save is
                            // caught here and the method returns false.
                            return start_UpdateCorpDirDB(response.Content.ReadAsStringAsync().Result);
                        }
                        else
                        {
                            System.Diagnostics.Debug.WriteLine(response.StatusCode);
                        }
                    }


                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Crashes.TrackError(new Exception("Couldn't get Corp Dir Data"));

                }
            }
            return false;
        }
        /// <summary>
        /// Same flow as start_getCorpDirectoryAsync, but it posts to the DepartDirectory endpoint
        /// and refills the Department table.
        /// </summary>
        public async static Task<bool> start_getDepartDirectoryAsync()
        {
            System.Diagnostics.Debug.WriteLine(Connectivity.NetworkAccess);
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    
                        var username = await SecureStorage.GetAsync("Employeeusername");
                        var password = await SecureStorage.GetAsync("Employeepassword");
                        if (username != null && password != null)
                        {
                            HttpClient client = new HttpClient();
                            var checkrequest = new HttpRequestMessage(HttpMethod.Post, string.Format($"{baseurl}/api/paragon/DepartDirectory"));
                            checkrequest.Content = new StringContent(
                                JsonConvert.SerializeObject(new { username = username, password = password, }),
                                encoding: Encoding.UTF8,
                                mediaType: "application/json"
                            );
                            HttpResponseMessage response = await client.SendAsync(checkrequest);

                            if (response.IsSuccessStatusCode)
                            {
                                System.Diagnostics.Debug.WriteLine(response.Content.ReadAsStringAsync().Result);
                                // Deserialization or save errors inside start_UpdateDepartDirDB
                                // are caught below and give false.
                                return start_UpdateDepartDirDB(response.Content.ReadAsStringAsync().Result);
                            }
                            else
                            {
                                System.Diagnostics.Debug.WriteLine(response.StatusCode);
                            }
                        }
                   


                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Crashes.TrackError(new Exception("Couldn't get Corp Dir Data"));

                }
            }
            return false;
        }

        /// <summary>
        /// The table is created if needed and emptied before any row is saved. If the body fails to
        /// deserialize, or an item fails to save, the table is left empty or only partly filled.
        /// Returns true once every item is saved.
        /// </summary>
        public static bool start_UpdateCorpDirDB(string body)
        {

            List<CorpDir> staff = JsonConvert.DeserializeObject<List<CorpDir>>(body);
            db = new Database("RALVEVAN");
            db.CreateTable<CorpDir>();
            db.DeleteAll<CorpDir>();

            foreach (CorpDir item in staff)
            {
                // Id is set to 0 and PersonCode to null before saving, so neither value from the
                // server is kept in the stored row.
                item.Id = 0;
                item.PersonCode = null;
                // Initials come from the first letter of each name, for example Ann Lee gives
                // "AL"; an empty or missing name adds no letter.
                item.Initials = (string.IsNullOrEmpty(item.FirstName) ? "" : item.FirstName.Substring(0, 1)) + (string.IsNullOrEmpty(item.LastName) ? "" : item.LastName.Substring(0, 1));
                db.SaveItem<CorpDir>(item);
            }
            return true;
        }

        public static bool start_UpdateDepartDirDB(string body)
        {

            List<Department> departments = JsonConvert.DeserializeObject<List<Department>>(body);
            db = new Database("RALVEVAN");
            db.CreateTable<Department>();
            db.DeleteAll<Department>();

            foreach (Department item in departments)
            {
                // The server's Id is copied into DepartmentId before Id is cleared. Reversing
                // these two lines would store 0 in DepartmentId.
                item.DepartmentId = item.Id;
                item.Id = 0;
                db.SaveItem<Department>(item);
            }
            return true;
        }
    }
}
