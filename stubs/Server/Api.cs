// Stand-in for the hospital's web API, which can't be reached from here. Every answer is worked
// out from seed.json and from what was posted since it started: accounts and their bearer
// tokens, patient matches, employees, subscriptions to surgery cases and rated surveys per
// device. Its state lives in memory only. Dates in the seed are days counted from today.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace ElvaRa.Server
{
    public static class Api
    {
        static JsonObject seed;
        static readonly Dictionary<string, (string Password, int? Patient)> accounts = new Dictionary<string, (string, int?)>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        static readonly Dictionary<string, HashSet<string>> subscriptions = new Dictionary<string, HashSet<string>>();
        static readonly HashSet<string> rated = new HashSet<string>();
        static readonly object gate = new object();

        public static List<JsonObject> Feedback { get; } = new List<JsonObject>();

        public static WebApplication Create(string url)
        {
            seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json"))).AsObject();
            foreach (var account in Seed("accounts"))
                accounts[(string)account["email"]] = ((string)account["password"], (int?)account["patient"]);

            var builder = WebApplication.CreateBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            var app = builder.Build();

            app.MapPost("/Token", (HttpRequest request) =>
            {
                var form = request.Form;
                lock (gate)
                {
                    if (form["grant_type"] != "password" || !accounts.TryGetValue(form["username"], out var account) || account.Password != form["password"])
                        return Results.BadRequest(new { error = "invalid_grant", error_description = "The user name or password is incorrect." });
                    var token = Guid.NewGuid().ToString("N");
                    tokens[token] = form["username"];
                    return Results.Ok(new { access_token = token, token_type = "bearer", userName = (string)form["username"] });
                }
            });
            app.MapPost("/api/Account/Register", (HttpRequest request) =>
            {
                var form = request.Form;
                string email = form["Email"], password = form["Password"];
                lock (gate)
                {
                    if (string.IsNullOrEmpty(email) || !email.Contains('@') || string.IsNullOrEmpty(password) || password.Length < 6 || password != form["ConfirmPassword"] || accounts.ContainsKey(email))
                        return Results.BadRequest(new { Message = "The request is invalid." });
                    accounts[email] = (password, null);
                    return Results.Ok();
                }
            });
            app.MapPost("/api/Account/Logout", (HttpRequest request) =>
            {
                var token = Token(request);
                lock (gate)
                    return tokens.Remove(token ?? "") ? Results.Ok() : Results.Unauthorized();
            });
            app.MapGet("/api/paragon/MyProfile", (HttpRequest request) =>
            {
                var email = SignedIn(request);
                if (email == null)
                    return Results.Unauthorized();
                var patient = accounts[email].Patient;
                return Results.Json(Seed("patients").Where(p => (int)p["Id"] == patient).Select(Profile));
            });
            app.MapPost("/api/paragon/Match", (HttpRequest request, JsonObject body) =>
            {
                var email = SignedIn(request);
                if (email == null)
                    return Results.Unauthorized();
                var lastName = (string)body["lastName"];
                var ssn = (int)body["ssn"];
                var birth = DateTime.Parse((string)body["dob"], CultureInfo.InvariantCulture).Date;
                var patient = Seed("patients").FirstOrDefault(p => string.Equals((string)p["lst_nm"], lastName, StringComparison.OrdinalIgnoreCase)
                    && DateTime.Parse((string)p["bth_ts"], CultureInfo.InvariantCulture).Date == birth
                    && int.Parse(((string)p["ssn"])[^4..]) == ssn);
                if (patient == null)
                    return Results.NotFound();
                lock (gate)
                    accounts[email] = (accounts[email].Password, (int)patient["Id"]);
                return Results.Json(new[] { Profile(patient) });
            });
            app.MapPost("/api/paragon/ValidateEmployee", (JsonObject body) => Results.Text(Employee(body) ? "true" : "false"));
            app.MapPost("/api/paragon/CorpDirectory", (JsonObject body) => Employee(body) ? Results.Json(seed["staff"]) : Results.Unauthorized());
            app.MapPost("/api/paragon/DepartDirectory", (JsonObject body) => Employee(body) ? Results.Json(seed["departments"]) : Results.Unauthorized());

            app.MapGet("/api/location", () => Results.Json(seed["locations"]));
            app.MapGet("/api/location/waittimes", () => Results.Json(Seed("waitTimes").Select(w => new
            {
                FacilityName = (string)Seed("locations").First(l => (int)l["Id"] == (int)w["LocationID"])["Name"],
                WaitMins = (int)w["WaitMins"],
                LocationID = (int)w["LocationID"]
            })));
            app.MapGet("/api/welcomecarousel", () => Results.Json(seed["slides"]));

            app.MapGet("/api/Scorpion/Events", (string startdate, bool? active, int? top) =>
            {
                var from = DateTime.Parse(startdate, CultureInfo.CurrentCulture).Date;
                var events = Seed("events").Select(e =>
                {
                    var day = DateTime.Today.AddDays((int)e["Day"]);
                    var item = e.DeepClone().AsObject();
                    item["StartDate"] = day;
                    item["StartTime"] = day + TimeSpan.Parse((string)e["Start"]);
                    item["EndTime"] = day + TimeSpan.Parse((string)e["End"]);
                    return item;
                }).Where(e => (DateTime)e["StartDate"] >= from && (active != true || (bool)e["Active"])).OrderBy(e => (DateTime)e["StartTime"]);
                return Results.Json(Top(events, top));
            });
            app.MapGet("/api/Scorpion/News", (bool? active, int? top) =>
            {
                var news = Seed("news").Select(n =>
                {
                    var item = n.DeepClone().AsObject();
                    item["PublishDate"] = DateTime.Today.AddDays(-(int)n["DaysAgo"]);
                    return item;
                }).Where(n => active != true || (bool)n["Active"]).OrderByDescending(n => (DateTime)n["PublishDate"]);
                return Results.Json(Top(news, top));
            });
            app.MapGet("/api/Scorpion/Physicians", (bool? active, bool? RALVEVANOnly, int? top) =>
                Results.Json(Top(Seed("physicians").Where(p => (active != true || (bool)p["Active"]) && (RALVEVANOnly != true || (bool)p["BRGP"])), top)));
            app.MapGet("/api/Drug/Search", (string search) =>
                Results.Json(string.IsNullOrWhiteSpace(search) ? new string[0] :
                    Seed("drugs").Select(d => (string)d).Where(d => d.Contains(search.Trim(), StringComparison.OrdinalIgnoreCase)).Take(10)));

            app.MapGet("/api/Surgery", (string device, string search) =>
                Results.Json(Seed("surgeries").Where(s => search == null ? (int)s["Day"] == 0 : (string)s["CasIntID"] == search).Select(s => Case(s, device))));
            app.MapGet("/api/Surgery/Subscription", (string device) =>
                Results.Json(Seed("surgeries").Where(s => Follows(device, (string)s["CasIntID"])).Select(s => Case(s, device))));
            app.MapPost("/api/Surgery/Subscription", (JsonObject body) =>
            {
                var caseId = (string)body["CaseID"];
                if (!Seed("surgeries").Any(s => (string)s["CasIntID"] == caseId) || string.IsNullOrEmpty((string)body["DeviceID"]))
                    return Results.NotFound();
                lock (gate)
                {
                    if (!subscriptions.TryGetValue((string)body["DeviceID"], out var cases))
                        subscriptions[(string)body["DeviceID"]] = cases = new HashSet<string>();
                    cases.Add(caseId);
                }
                return Results.Ok();
            });
            app.MapPost("/api/Surgery/Subscription/Unsubscribe", (JsonObject body) =>
            {
                lock (gate)
                    return subscriptions.TryGetValue((string)body["DeviceID"] ?? "", out var cases) && cases.Remove((string)body["CaseID"]) ? Results.Ok() : Results.NotFound();
            });

            app.MapPost("/api/Feedback", (JsonObject body) =>
            {
                if (new[] { "FirstName", "LastName", "Email", "Topic", "Message", "DeviceID" }.Any(field => string.IsNullOrWhiteSpace((string)body[field])))
                    return Results.BadRequest();
                lock (gate)
                    Feedback.Add(body);
                return Results.Ok();
            });
            app.MapGet("/api/Feedback/Rating", (string DeviceID) =>
                Results.Json(Seed("surveys").Where(s => !Rated(DeviceID, s)).Select(s => new
                {
                    Reason = (string)s["Reason"],
                    ReasonType = (string)s["ReasonType"],
                    SurveySendDate = DateTime.Today.AddDays(-(int)s["DaysAgo"])
                })));
            app.MapPost("/api/Feedback/Rating", (JsonObject body) =>
            {
                var survey = Seed("surveys").FirstOrDefault(s => (string)s["Reason"] == (string)body["Reason"] && (string)s["ReasonType"] == (string)body["ReasonType"]);
                var rating = (int?)body["Rating"] ?? 0;
                if (survey == null || rating < 1 || rating > 5 || Rated((string)body["DeviceID"], survey))
                    return Results.BadRequest();
                lock (gate)
                    rated.Add(RatingKey((string)body["DeviceID"], survey));
                return Results.Ok();
            });
            return app;
        }

        static IEnumerable<JsonNode> Seed(string name) => seed[name].AsArray();

        static string Token(HttpRequest request)
        {
            var header = (string)request.Headers.Authorization;
            return header != null && header.StartsWith("Bearer ") ? header.Substring(7) : null;
        }

        /// <summary>
        /// The account whose token signs the request, or null for a missing or unknown token.
        /// </summary>
        static string SignedIn(HttpRequest request)
        {
            lock (gate)
                return tokens.TryGetValue(Token(request) ?? "", out var email) ? email : null;
        }

        /// <summary>
        /// A patient as the profile shows it: all but the SSN.
        /// </summary>
        static JsonObject Profile(JsonNode patient)
        {
            var profile = patient.DeepClone().AsObject();
            profile.Remove("ssn");
            return profile;
        }

        static bool Employee(JsonObject body) => Seed("employees").Any(e => (string)e["username"] == (string)body["username"] && (string)e["password"] == (string)body["password"]);

        static IEnumerable<T> Top<T>(IEnumerable<T> items, int? top) => top > 0 ? items.Take(top.Value) : items;

        static bool Follows(string device, string caseId)
        {
            lock (gate)
                return device != null && subscriptions.TryGetValue(device, out var cases) && cases.Contains(caseId);
        }

        static object Case(JsonNode surgery, string device) => new
        {
            CasIntID = (string)surgery["CasIntID"],
            CasStaID = (string)surgery["CasStaID"],
            CaseStatus = (string)surgery["CaseStatus"],
            ProcSchedStartDtTm = DateTime.Today.AddDays((int)surgery["Day"]) + TimeSpan.Parse((string)surgery["Start"]),
            isSubscribed = Follows(device, (string)surgery["CasIntID"]) ? 1 : 0
        };

        static bool Rated(string device, JsonNode survey)
        {
            lock (gate)
                return rated.Contains(RatingKey(device, survey));
        }

        /// <summary>
        /// One device's rating of one survey, as the rated set keeps it.
        /// </summary>
        static string RatingKey(string device, JsonNode survey) => device + "|" + survey["Reason"] + "|" + survey["ReasonType"];
    }
}
