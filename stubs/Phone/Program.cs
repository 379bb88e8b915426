// Starts the app on the phone stand-in and keeps it running until stopped. The phone's answers
// come from environment variables (see the README); a link given as the first argument is handed
// to the app as the link that opened it.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Plugin.Calendars;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Essentials;

namespace ElvaRa.Phone
{
    static class Program
    {
        static string Setting(string name, string fallback = null) => Environment.GetEnvironmentVariable(name) ?? fallback;

        static string[] List(string name) => Setting(name, "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        static void Main(string[] args)
        {
            FileSystem.AppDataDirectory = Setting("PHONE_DATA", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ElvaRa"));
            Connectivity.NetworkAccess = Enum.Parse<NetworkAccess>(Setting("PHONE_NETWORK", "Internet"), true);
            Geolocation.IsEnabled = Setting("PHONE_GPS") != "off";
            var gps = Geolocation.IsEnabled ? List("PHONE_GPS").Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray() : new double[0];
            Geolocation.CurrentLocation = gps.Length == 2 ? new Location(gps[0], gps[1]) : null;
            CrossFingerprint.Current.Availability = Enum.Parse<FingerprintAvailability>(Setting("PHONE_FINGERPRINT", "NoSensor"), true);
            CrossFingerprint.Current.ScanResult = Enum.Parse<FingerprintAuthenticationResultStatus>(Setting("PHONE_SCAN", "Succeeded"), true);
            CrossCalendars.Current.Calendars.AddRange(List("PHONE_CALENDARS").Select(name => new Plugin.Calendars.Abstractions.Calendar { Name = name }));

            var phone = new Phone
            {
                GrantOnRequest = Setting("PHONE_GRANT", "no") == "yes",
                PicturePath = Setting("PHONE_PICTURE")
            };
            phone.GrantedPermissions.UnionWith(List("PHONE_PERMISSIONS"));
            phone.InstalledApps.UnionWith(List("PHONE_APPS"));
            foreach (var answer in Setting("PHONE_ANSWERS", "").Split(';', StringSplitOptions.RemoveEmptyEntries))
                phone.Answers.Enqueue(answer);

            phone.Launch(args.FirstOrDefault());
            // Stopping the phone closes the app: it goes to sleep and saves its properties.
            Console.CancelKeyPress += (sender, e) => phone.Run(() => phone.App.SendSleep());
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
