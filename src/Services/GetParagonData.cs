/*
 * Wraps the app's HTTP calls to one remote service and stores some of the results in local
 * databases. Each network method first checks Connectivity, builds a new HttpClient and request
 * against baseurl, and on failure logs through Crashes.TrackError and returns false or null
 * instead of throwing. The token request stores a bearer token under "access_token" in
 * Application.Current.Properties. The match, profile and logout calls read that token, and when it
 * is missing or the server answers 401 they show a toast and replace the main page with
 * SignInPage. Surgery, subscription, feedback and survey calls send a device identifier instead:
 * the OneSignal player id on iOS and the App Center install id elsewhere. Profile, survey and
 * prescription data are written through the shared db field.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Text;
using ElvaRa.Models;
using System.Collections.ObjectModel;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using ElvaRa.Helpers;
using System.Net;

using Com.OneSignal;
using Com.OneSignal.Abstractions;

namespace ElvaRa.Services
{
    /// <summary>
    /// All members are static, so callers use the class directly. The methods share state only
    /// through the "access_token" entry, the db field and the "SurveyCount" preference.
    /// </summary>
    class GetParagonData
    {
        /// <summary>
        /// Read once, when the class is first used. Every endpoint path is appended to it, and the
        /// result goes through string.Format with an unused argument, so the address must contain
        /// no brace characters or the format call throws.
        /// </summary>
        private static string baseurl = AppResources.BRGAPI;
        /// <summary>
        /// Shared by every method that touches local storage and reassigned on each use. It always
        /// points at whichever database was opened last, "RALVEVAN" or "Prescription".
        /// </summary>
        public static Database db;
        /// <summary>
        /// Posts a password grant as a form to /Token. On a success status it keeps the returned
        /// access_token for the authorized calls below. It returns false when offline, on any
        /// non-success status, or when anything throws, including a body without access_token.
        /// </summary>
        public static async Task<bool> start_getTokenAsync(string Email, string Password)
        {

            // When offline, no request is built and the method returns false at once.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                try
                {


                    // These form fields become the urlencoded body, for example
                    // grant_type=password&username=...&password=..., with each value escaped by
                    // FormUrlEncodedContent.
                    var PostData = new Dictionary<string, string> { { "grant_type", "password" }, { "username", Email }, { "password", Password } };
                    var httpClient = new HttpClient();
                    var request = new HttpRequestMessage(HttpMethod.Post, string.Format(baseurl + "/Token", ""));

                    request.Content = new FormUrlEncodedContent(PostData);
                    HttpResponseMessage response = await httpClient.SendAsync(request);


                    if (response.IsSuccessStatusCode)
                    {
                        string body = response.Content.ReadAsStringAsync().Result;
                        // If the body has no access_token key, the indexer yields null and
                        // ToString throws. The catch below turns that into false.
                        string access_token = JObject.Parse(body)["access_token"].ToString();
                        // This is the key that start_getMatchAsync, start_getMyProfileAsync and
                        // start_LogOutAsync check before sending a request. An earlier token is
                        // overwritten.
                        Application.Current.Properties["access_token"] = access_token;

                        return true;



                    }
                    else
                    {
                        return false;
                    }


                }
                catch (Exception ex)
                {
                    // The original exception is logged first. The second report adds a fixed
                    // message so the failure can be told apart from those of the other methods.
                    Crashes.TrackError(ex);
                    Crashes.TrackError(new Exception("Couldn't get token"));
                    return false;
                }

            }
            else
            {

                return false;
            }

        }
        /// <summary>
        /// Sends last name, SSN and date of birth with the stored bearer token. On success the
        /// response replaces the local profile rows through start_UpdateProfileDB. A missing token
        /// or a 401 redirects to sign-in, and every other outcome returns false.
        /// </summary>
        public static async Task<bool> start_getMatchAsync(string LastName, DateTime DateOfBirth, int SSN)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // Without a token no request is sent. The else branch sends the user to sign in
                // again.
                if (Application.Current.Properties.ContainsKey("access_token"))
                {
                    try
                    {
                        string Token = Application.Current.Properties["access_token"].ToString();
                        // The anonymous type's member names become the JSON keys lastName, ssn and
                        // dob. ssn is serialized as a JSON number because the parameter is an int.
                        var json = JsonConvert.SerializeObject(new { lastName = LastName, ssn = SSN, dob = DateOfBirth });
                        var httpClient = new HttpClient();


                        var request = new HttpRequestMessage(HttpMethod.Post, string.Format(baseurl + "/api/paragon/Match", ""));
                        request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token);
                        HttpResponseMessage response = await httpClient.SendAsync(request);
                        if (response.IsSuccessStatusCode)
                        {
                            string body = response.Content.ReadAsStringAsync().Result;
                            // start_UpdateProfileDB returns true whenever it completes. A
                            // malformed body throws inside it and ends in the catch below, which
                            // returns false.
                            return start_UpdateProfileDB(body);
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            // The toast is shown and the whole navigation stack is replaced by a
                            // new SignInPage. The stored token is left as it is.
                            DependencyService.Get<Controls.IToastMessage>().LongAlert("Your session has expired, Please login again.");
                            Application.Current.MainPage = new ElvaRa.Views.SignInPage();
                        }

                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                        Crashes.TrackError(new Exception("Couldn't get Match"));
                        return false;
                    }
                }
                else
                {
                    DependencyService.Get<Controls.IToastMessage>().LongAlert("Your session has expired, Please login again.");
                    Application.Current.MainPage = new ElvaRa.Views.SignInPage();

                }
            }
            // Reached when offline, after a redirect to sign-in, or after a non-401 error status.
            return false;
        }
        /// <summary>
        /// Returns whether the account was created; on success it also signs in, which stores a
        /// fresh token. False when offline, on a refused request or on error.
        /// </summary>
        public static async Task<bool> start_CreateUserAsync(string Email, string Password, string ConfirmPassword)
        {

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                try
                {
                    // Register takes these three form fields. The server compares Password with
                    // ConfirmPassword, since this method sends both unchanged.
                    var PostData = new Dictionary<string, string> { { "Email", Email }, { "Password", Password }, { "ConfirmPassword", ConfirmPassword } };
                    var httpClient = new HttpClient();
                    var request = new HttpRequestMessage(HttpMethod.Post, string.Format(baseurl + "/api/Account/Register", ""));
                    request.Content = new FormUrlEncodedContent(PostData);
                    // Registration carries no Authorization header, because no token exists yet.
                    HttpResponseMessage response = await httpClient.SendAsync(request);

                    string body = response.Content.ReadAsStringAsync().Result;
                    if (response.IsSuccessStatusCode)
                    {
                        // The sign-in result is not checked. The method returns true once
                        // registration succeeded, even if the token request then returns false.
                        await start_getTokenAsync(Email, Password);
                        return true;
                    }


                }

                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Crashes.TrackError(new Exception("Couldn't create user"));

                }

            }
            // Reached when offline, on a non-success status, or after an exception has been
            // logged.
            return false;
        }
        /// <summary>
        /// Fetches the signed-in user's profile with the bearer token. It follows the same paths as
        /// start_getMatchAsync: on success it replaces the local profile rows and returns true; a
        /// missing token or a 401 sends the user to sign in; everything else returns false.
        /// </summary>
        public static async Task<bool> start_getMyProfileAsync()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                if (Application.Current.Properties.ContainsKey("access_token"))
                {
                    try
                    {
                        string Token = Application.Current.Properties["access_token"].ToString();

                        var httpClient = new HttpClient();
                        var request = new HttpRequestMessage(HttpMethod.Get, string.Format(baseurl + "/api/paragon/MyProfile", ""));
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token);
                        HttpResponseMessage response = await httpClient.SendAsync(request);
                        if (response.IsSuccessStatusCode)
                        {
                            string body = response.Content.ReadAsStringAsync().Result;
                            // The body must be a JSON array of Profile objects, because
                            // start_UpdateProfileDB deserializes a List<Profile>.
                            return start_UpdateProfileDB(body);
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            DependencyService.Get<Controls.IToastMessage>().LongAlert("Your session has expired, Please login again.");
                            Application.Current.MainPage = new ElvaRa.Views.SignInPage();
                        }
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                        Crashes.TrackError(new Exception("Couldn't get Profile Data"));
                        return false;

                    }
                }
                else
                {
                    DependencyService.Get<Controls.IToastMessage>().LongAlert("Your session has expired, Please login again.");
                    Application.Current.MainPage = new ElvaRa.Views.SignInPage();

                }
            }
            return false;
        }
        /// <summary>
        /// Posts to Logout with the bearer token and returns true on a success status. This method
        /// does not remove "access_token" from the application properties, so that entry stays
        /// after a successful call.
        /// </summary>
        public static async Task<bool> start_LogOutAsync()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                if (Application.Current.Properties.ContainsKey("access_token"))
                {
                    try
                    {
                        string Token = Application.Current.Properties["access_token"].ToString();

                        var httpClient = new HttpClient();
                        var request = new HttpRequestMessage(HttpMethod.Post, string.Format(baseurl + "/api/Account/Logout", ""));
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token);
                        HttpResponseMessage response = await httpClient.SendAsync(request);
                        // The response body is read but has no effect on the result. Only the
                        // status code decides it.
                        if (response.IsSuccessStatusCode)
                        {
                            string body = response.Content.ReadAsStringAsync().Result;

                            return true;

                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            DependencyService.Get<Controls.IToastMessage>().LongAlert("Your session has expired, Please login again.");
                            Application.Current.MainPage = new ElvaRa.Views.SignInPage();
                        }
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                        Crashes.TrackError(new Exception("Couldn't Log Out"));
                        return false;

                    }
                }
                else
                {
                    DependencyService.Get<Controls.IToastMessage>().LongAlert("Your session has expired, Please login again.");
                    Application.Current.MainPage = new ElvaRa.Views.SignInPage();

                }
            }
            return false;
        }
        /// <summary>
        /// Searches the drug list by free text and returns the server's JSON array of strings. The
        /// request carries no Authorization header. Callers must handle null, which comes back when
        /// offline, on a non-success status or on any error.
        /// </summary>
        public static async Task<List<string>> start_getDrugList(string Search)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                try
                {
                    var httpClient = new HttpClient();
                    // The search text is escaped into the query string.
                    var request = new HttpRequestMessage(HttpMethod.Get, string.Format(baseurl + "/api/Drug/Search?search=" + Uri.EscapeDataString(Search), ""));

                    HttpResponseMessage response = await httpClient.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        string body = response.Content.ReadAsStringAsync().Result;
                        // The body must be a JSON array of strings. A JSON null body deserializes
                        // to null and is returned as is.
                        return JsonConvert.DeserializeObject<List<string>>(body);
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Crashes.TrackError(new Exception("Couldn't get drugsearch results"));
                    return null;

                }

            }
            return null;
        }
        /// <summary>
        /// Returns the surgery listings for this device, each prepared for display. StatusAnimation
        /// gets an animation file name chosen by CaseStatus, and subscribed listings get their text
        /// and color set. It returns null when offline, on a non-success status or on error.
        /// </summary>
        public static async Task<ObservableCollection<SurgeryListing>> start_getTodaysSurgery()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                try
                {
                    string device;
                    // Only the exact platform string "iOS" takes the OneSignal branch. Every other
                    // platform, Android included, sends the App Center install id.
                    if (Device.RuntimePlatform == "iOS")
                    {
                        var ids = await OneSignal.Current.IdsAvailableAsync();
                        device = ids.PlayerId;
                    }
                    else
                    {
                        var installId = await AppCenter.GetInstallIdAsync();
                        // The install id is a nullable Guid. When it has no value, ToString yields
                        // an empty string, so the query ends in "device=".
                        device = installId.ToString();
                    }
                    var httpClient = new HttpClient();
                    // The device id is appended without escaping. A Guid string or a player id
                    // with only hex digits and dashes needs none.
                    var request = new HttpRequestMessage(HttpMethod.Get, string.Format(baseurl + "/api/Surgery?device=" + device, ""));

                    HttpResponseMessage response = await httpClient.SendAsync(request);
                    if (response.IsSuccessStatusCode)
                    {
                        string body = response.Content.ReadAsStringAsync().Result;
                        // A JSON null body leaves vs null. The foreach then throws, and the catch
                        // returns null.
                        ObservableCollection<SurgeryListing> vs = JsonConvert.DeserializeObject<ObservableCollection<SurgeryListing>>(body);
                        foreach (SurgeryListing v in vs)
                        {
                            // Waiting, PreOp, IntraOp and Ready all share the waiting animation.
                            // Only In Surgery, Recovery and Complete get their own. For example,
                            // CaseStatus "Ready" sets StatusAnimation to "waiting.json". Any
                            // status not listed leaves StatusAnimation as it came from
                            // deserialization. Matching is exact and case-sensitive, so "ready" is
                            // not matched.
                            switch (v.CaseStatus)
                            {
                                case "Waiting":
                                    v.StatusAnimation = "waiting.json";
                                    break;
                                case "PreOp":
                                    v.StatusAnimation = "waiting.json";
                                    break;
                                case "IntraOp":
                                    v.StatusAnimation = "waiting.json";
                                    break;
                                case "In Surgery":
                                    v.StatusAnimation = "surgery - in progress - with pulse.json";
                                    break;
                                case "Ready":
                                    v.StatusAnimation = "waiting.json";
                                    break;
                                case "Recovery":
                                    v.StatusAnimation = "recovery - in progress - with pulse.json";
                                    break;
                                case "Complete":
                                    v.StatusAnimation = "complete.json";
                                    break;
                                default:
                                    break;
                            }
                            // Only the value 1 marks a listing as subscribed. For any other value,
                            // SubscribedText and SubscribedColor keep what the listing already
                            // held.
                            if (v.isSubscribed == 1)
                            {
                                v.SubscribedText = "Subscribed";
                                v.SubscribedColor = "#4B8B3B";
                            }

                        }
                        // The same collection instance is returned with its items changed in
                        // place. Callers can bind it directly because it is an
                        // ObservableCollection.
                        return vs;
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Crashes.TrackError(new Exception("Couldn't get drugsearch results"));
                    return null;

                }

            }
            return null;
        }
        /// <summary>
        /// Same shaping as start_getTodaysSurgery, but the server filters by the search text, which
        /// is escaped into the query string.
        /// </summary>
        public static async Task<ObservableCollection<SurgeryListing>> start_getSurgerySearch(string Search)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                try
                {
                    string device;
                    if (Device.RuntimePlatform == "iOS")
                    {
                        var ids = await OneSignal.Current.IdsAvailableAsync();
                        device = ids.PlayerId;
                    }
                    else
                    {
                        var installId = await AppCenter.GetInstallIdAsync();
                        device = installId.ToString();
                    }
                    var httpClient = new HttpClient();
                    // Unlike the search text, the device id is appended without escaping. The
                    // server receives both filters as query parameters.
                    var request = new HttpRequestMessage(HttpMethod.Get, string.Format(baseurl + "/api/Surgery?search=" + Uri.EscapeDataString(Search) + "&device=" + device, ""));

                    HttpResponseMessage response = await httpClient.SendAsync(request);
                    if (response.IsSuccessStatusCode)
                    {
                        string body = response.Content.ReadAsStringAsync().Result;
                        ObservableCollection<SurgeryListing> vs = JsonConvert.DeserializeObject<ObservableCollection<SurgeryListing>>(body);
                        foreach (SurgeryListing v in vs)
                        {
                            // This mapping repeats the one in start_getTodaysSurgery and
                            // start_getMySurgerySubscriptionSearch. A change to one copy must be
                            // made in all three, or the same status would show different
                            // animations on different lists.
                            switch (v.CaseStatus)
                            {
                                case "Waiting":
                                    v.StatusAnimation = "waiting.json";
                                    break;
                                case "PreOp":
                                    v.StatusAnimation = "waiting.json";
                                    break;
                                case "IntraOp":
                                    v.StatusAnimation = "waiting.json";
                                    break;
                                case "In Surgery":
                                    v.StatusAnimation = "surgery - in progress - with pulse.json";
                                    break;
                                case "Ready":
                                    v.StatusAnimation = "waiting.json";
                                    break;
                                case "Recovery":
                                    v.StatusAnimation = "recovery - in progress - with pulse.json";
                                    break;
                                case "Complete":
                                    v.StatusAnimation = "complete.json";
                                    break;
                                default:
                                    break;
                            }
                            if (v.isSubscribed == 1)
                            {
                                v.SubscribedText = "Subscribed";
                                v.SubscribedColor = "#4B8B3B";
                            }

                        }
                        return vs;
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Crashes.TrackError(new Exception("Couldn't get drugsearch results"));
                    return null;

                }

            }
            return null;
        }
        /// <summary>
        /// Lists the surgeries the server links to this device's subscriptions. The device id is
        /// the only filter sent. The listings are shaped the same way as in start_getTodaysSurgery,
        /// with the same null results on failure.
        /// </summary>
        public static async Task<ObservableCollection<SurgeryListing>> start_getMySurgerySubscriptionSearch()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                try
                {
                    string device;
                    if (Device.RuntimePlatform == "iOS")
                    {
                        var ids = await OneSignal.Current.IdsAvailableAsync();
                        device = ids.PlayerId;
                    }
                    else
                    {
                        var installId = await AppCenter.GetInstallIdAsync();
                        device = installId.ToString();
                    }
                    var httpClient = new HttpClient();
                    // No search term and no token are sent. The device id alone decides which
                    // listings come back.
                    var request = new HttpRequestMessage(HttpMethod.Get, string.Format(baseurl + "/api/Surgery/Subscription?device=" + device, ""));

                    HttpResponseMessage response = await httpClient.SendAsync(request);
                    if (response.IsSuccessStatusCode)
                    {
                        string body = response.Content.ReadAsStringAsync().Result;
                        ObservableCollection<SurgeryListing> vs = JsonConvert.DeserializeObject<ObservableCollection<SurgeryListing>>(body);
                        foreach (SurgeryListing v in vs)
                        {
                            switch (v.CaseStatus)
                            {
                                case "Waiting":
                                    v.StatusAnimation = "waiting.json";
                                    break;
                                case "PreOp":
                                    v.StatusAnimation = "waiting.json";
                                    break;
                                case "IntraOp":
                                    v.StatusAnimation = "waiting.json";
                                    break;
                                case "In Surgery":
                                    v.StatusAnimation = "surgery - in progress - with pulse.json";
                                    break;
                                case "Ready":
                                    v.StatusAnimation = "waiting.json";
                                    break;
                                case "Recovery":
                                    v.StatusAnimation = "recovery - in progress - with pulse.json";
                                    break;
                                case "Complete":
                                    v.StatusAnimation = "complete.json";
                                    break;
                                default:
                                    break;
                            }
                            if (v.isSubscribed == 1)
                            {
                                v.SubscribedText = "Subscribed";
                                v.SubscribedColor = "#4B8B3B";
                            }

                        }
                        return vs;
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Crashes.TrackError(new Exception("Couldn't get drugsearch results"));
                    return null;

                }

            }
            return null;
        }    
        /// <summary>
        /// Registers this device as a subscriber to one case. It posts the case id, the detected
        /// device id, the caller's device type and status, and any subscriber details. It returns
        /// true only on a success status and needs no token.
        /// </summary>
        public static async Task<bool> start_SubscribeToSurgeryAsync(string caseid, string devicetype, string status, string firstName = null, string lastName = null, string relationship = null, string phonenumber = null, bool receivenotifications = false)
        {

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                try
                {
                    string device;
                    if (Device.RuntimePlatform == "iOS")
                    {
                        var ids = await OneSignal.Current.IdsAvailableAsync();
                        device = ids.PlayerId;
                    }
                    else
                    {
                        var installId = await AppCenter.GetInstallIdAsync();
                        device = installId.ToString();
                    }
                    // Optional details the caller leaves out are sent as JSON nulls under
                    // Newtonsoft's default settings. SubscriberTime is the device's local time at
                    // the moment of the call, not UTC.
                    var json = JsonConvert.SerializeObject(new
                    {
                        CaseID = caseid,
                        DeviceID = device,
                        DeviceType = devicetype,
                        Status = status,
                        FirstName = firstName,
                        LastName = lastName,
                        Relationship = relationship,
                        SubscriberPhone = phonenumber,
                        SubscriberTime = DateTime.Now,
                        ReceiveText = receivenotifications
                    });
                    var httpClient = new HttpClient();


                    // The same endpoint path is used with GET in
                    // start_getMySurgerySubscriptionSearch. Here POST creates the subscription.
                    var request = new HttpRequestMessage(HttpMethod.Post, string.Format(baseurl + "/api/Surgery/Subscription", ""));
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await httpClient.SendAsync(request);
                    if (response.IsSuccessStatusCode)
                    {

                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Crashes.TrackError(new Exception("Couldn't add subscription"));
                    return false;
                }

            }
            return false;
        }
        /// <summary>
        /// Posts the same payload shape as start_SubscribeToSurgeryAsync, with the keys in a
        /// different order, to the Unsubscribe endpoint. It returns true only on a success status.
        /// </summary>
        public static async Task<bool> start_UnsubscribeToSurgeryAsync(string caseid, string devicetype, string status, string firstName = null, string lastName = null, string relationship = null, string phonenumber = null, bool receivenotifications = false)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                try
                {
                    string device;
                    if (Device.RuntimePlatform == "iOS")
                    {
                        var ids = await OneSignal.Current.IdsAvailableAsync();
                        device = ids.PlayerId;
                    }
                    else
                    {
                        var installId = await AppCenter.GetInstallIdAsync();
                        device = installId.ToString();
                    }
                    var json = JsonConvert.SerializeObject(new
                    {
                        CaseID = caseid,
                        DeviceID = device,
                        DeviceType = devicetype,
                        Status = status,
                        FirstName = firstName,
                        LastName = lastName,
                        Relationship = relationship,
                        SubscriberPhone = phonenumber,
                        ReceiveText = receivenotifications,
                        SubscriberTime = DateTime.Now
                    });
                    var httpClient = new HttpClient();
                    // Unsubscribe is a POST with a JSON body, not a DELETE. The server must
                    // identify the subscription from the CaseID and DeviceID in that body.
                    var request = new HttpRequestMessage(HttpMethod.Post, string.Format(baseurl + "/api/Surgery/Subscription/Unsubscribe", ""));
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await httpClient.SendAsync(request);
                    if (response.IsSuccessStatusCode)
                    {

                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Crashes.TrackError(new Exception("Couldn't remove subscription"));
                    return false;
                }

            }
            return false;
        }
        /// <summary>
        /// Fills in the device fields of the caller's feedback object and posts the whole object as
        /// JSON. The caller's instance keeps the new DeviceType and DeviceID after the call,
        /// whatever the result.
        /// </summary>
        public static async Task<bool> start_SubmitFeedback(RALVEVANFeedBack feedBack)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    string device;
                    string devicetype;
                    // The device type comes from the platform here, not from the caller. Any
                    // platform other than "iOS" is reported as "Android".
                    if (Device.RuntimePlatform == "iOS")
                    {
                        var ids = await OneSignal.Current.IdsAvailableAsync();
                        devicetype = "iOS";
                        device = ids.PlayerId;
                    }
                    else
                    {
                        var installId = await AppCenter.GetInstallIdAsync();
                        devicetype = "Android";
                        device = installId.ToString();
                    }
                    feedBack.DeviceType = devicetype;
                    feedBack.DeviceID = device;

                    var httpClient = new HttpClient();
                    var request = new HttpRequestMessage(HttpMethod.Post, string.Format(baseurl + "/api/Feedback", ""));
                    // Every public property of the feedback object is serialized, including the
                    // two fields just set, so the server receives both device values.
                    request.Content = new StringContent(JsonConvert.SerializeObject(feedBack), Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await httpClient.SendAsync(request);
                    if (response.IsSuccessStatusCode)
                    {

                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Crashes.TrackError(new Exception("Couldn't add feedback"));
                    return false;
                }


            }
            return false;

        }
        /// <summary>
        /// Fetches pending survey requests for this device and mirrors them into the Survey table
        /// of the "RALVEVAN" database, recording their number in Preferences. Because it is async
        /// void, callers cannot await it or see when it finished. Work after the first await
        /// continues after the call has returned, and any error is only logged.
        /// </summary>
        public static async void start_GetSurveyRating()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                try
                {
                    string device;
                    if (Device.RuntimePlatform == "iOS")
                    {
                        var ids = await OneSignal.Current.IdsAvailableAsync();
                        device = ids.PlayerId;
                    }
                    else
                    {
                        var installId = await AppCenter.GetInstallIdAsync();
                        device = installId.ToString();
                    }
                    var httpClient = new HttpClient();
                    // The device id is sent as the DeviceID query parameter. No token is used.
                    var request = new HttpRequestMessage(HttpMethod.Get, string.Format(baseurl + "/api/Feedback/Rating?DeviceID=" + device, ""));

                    HttpResponseMessage response = await httpClient.SendAsync(request);
                    if (response.IsSuccessStatusCode)
                    {
                        string body = response.Content.ReadAsStringAsync().Result;
                        ObservableCollection<SurveySubmission> vs = JsonConvert.DeserializeObject<ObservableCollection<SurveySubmission>>(body);
                        // An empty list leaves both the existing Survey rows and the stored
                        // "SurveyCount" untouched. Only a non-empty response replaces them.
                        if (vs.Count > 0)
                        {
                            // Reassigning the shared db field means any other code holding db now
                            // works on this database instance.
                            db = new Database("RALVEVAN");
                            db.CreateTable<Survey>();
                            // All old Survey rows are cleared before the new ones are written, so
                            // the table holds only the latest response. For example, three
                            // submissions received give three rows and a "SurveyCount" of 3.
                            db.DeleteAll<Survey>();
                            foreach (SurveySubmission s in vs)
                            {

                                Survey survey = new Survey();
                                survey.Reason = s.Reason;
                                survey.ReasonType = s.ReasonType;
                                // If SurveySendDate holds no value, the cast throws and the catch
                                // logs it. Rows saved before that point stay, the cleared rows are
                                // gone, and "SurveyCount" keeps its old value.
                                survey.TimeReceived = (DateTime)s.SurveySendDate;
                                // Each row starts as not complete, since it has just arrived from
                                // the server.
                                survey.Complete = false;

                                db.SaveItem<Survey>(survey);
                            }
                            // The stored count equals the number of submissions received, not the
                            // number of rows saved without error.
                            Preferences.Set("SurveyCount", vs.Count);

                        }

                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Crashes.TrackError(new Exception("Couldn't Get SurveyData"));

                }

            }
        }
        /// <summary>
        /// Stamps the detected device id onto the caller's survey submission and posts the whole
        /// object as JSON. It returns true only on a success status; otherwise it returns false
        /// when offline or on error.
        /// </summary>
        public static async Task<bool> start_SubmitSurveyRating(SurveySubmission feedBack)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    string device;
                    if (Device.RuntimePlatform == "iOS")
                    {
                        var ids = await OneSignal.Current.IdsAvailableAsync();
                        device = ids.PlayerId;
                    }
                    else
                    {
                        var installId = await AppCenter.GetInstallIdAsync();
                        device = installId.ToString();
                    }
                    // Only DeviceID is set here. Every other field must already be filled in by
                    // the caller.
                    feedBack.DeviceID = device;

                    var httpClient = new HttpClient();
                    var request = new HttpRequestMessage(HttpMethod.Post, string.Format(baseurl + "/api/Feedback/Rating", ""));
                    request.Content = new StringContent(JsonConvert.SerializeObject(feedBack), Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await httpClient.SendAsync(request);
                    if (response.IsSuccessStatusCode)
                    {

                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Crashes.TrackError(new Exception("Couldn't add SurveyData"));
                    return false;
                }


            }
            return false;

        }
        /// <summary>
        /// Synchronously replaces every Profile row in the "RALVEVAN" database with the profiles
        /// parsed from a JSON array, and points the shared db field at that database. It returns
        /// true whenever it completes. Parse or storage errors propagate to the caller, which in
        /// this class logs them and returns false.
        /// </summary>
        public static bool start_UpdateProfileDB(string body)
        {

            // A body that is JSON null yields a null list. The table is then cleared before the
            // loop throws, so the old profiles are lost.
            List<Profile> Profiles = JsonConvert.DeserializeObject<List<Profile>>(body);

            db = new Database("RALVEVAN");
            // CreateTable comes before DeleteAll so that the delete has a table to work on the
            // first time this runs.
            db.CreateTable<Profile>();
            db.DeleteAll<Profile>();
            foreach (Profile s in Profiles)
            {
                // Each Id is reset to 0 before SaveItem, so the value sent by the server never
                // reaches the local table as the row's Id.
                s.Id = 0;
                db.SaveItem<Profile>(s);


            }
            return true;
        }
        /// <summary>
        /// Parses a JSON array of Prescription objects and saves each one to the "Prescription"
        /// database through the shared db field. Unlike start_UpdateProfileDB, it does not clear
        /// the table first, so existing prescription rows remain alongside the new ones. It returns
        /// true whenever it completes.
        /// </summary>
        public static bool start_UpdateMedListDB(string body)
        {

            List<Prescription> Prescriptions = JsonConvert.DeserializeObject<List<Prescription>>(body);

            db = new Database("Prescription");
            db.CreateTable<Prescription>();
            foreach (Prescription s in Prescriptions)
            {
                s.Id = 0;
                // Every saved row gets this fixed Provider value, replacing whatever the body
                // held, together with Id reset to 0 as for profiles.
                s.Provider = "ecw";
                db.SaveItem<Prescription>(s);


            }
            return true;
        }
    }
}
