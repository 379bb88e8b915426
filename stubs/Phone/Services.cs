// The phone's half of the app's platform interfaces, registered in DependencyService as a phone
// project registers them. Each prints what the user would see and keeps it on the phone.
using System;
using System.IO;
using System.Threading.Tasks;
using ElvaRa.Controls;
using ElvaRa.Helpers;
using ElvaRa.Models;

namespace ElvaRa.Phone
{
    class Toast : IToastMessage
    {
        public void LongAlert(string message) => Show(message);

        public void ShortAlert(string message) => Show(message);

        static void Show(string message)
        {
            lock (Phone.Current.Toasts)
                Phone.Current.Toasts.Add(message);
            Phone.Current.Print("toast: " + message);
        }
    }

    class LaunchApp : ILaunchApp
    {
        public void Show(string appId)
        {
            if (!Open(appId))
                Phone.Current.Open("market://details?id=" + appId);
        }

        /// <summary>
        /// An installed app takes a link of its scheme, or its own id.
        /// </summary>
        public bool Open(string uri)
        {
            var app = uri.Split(':')[0];
            if (!Phone.Current.InstalledApps.Contains(app))
                return false;
            lock (Phone.Current.Launches)
                Phone.Current.Launches.Add(uri);
            Phone.Current.Print("launch: " + uri);
            return true;
        }
    }

    class ExternalMaps : IExternalMaps
    {
        public void NavigateTo(string name, double latitude, double longitude, NavigationType navigationType)
        {
            Phone.Current.Open(FormattableString.Invariant($"geo:{latitude},{longitude}?q={Uri.EscapeDataString(name)}&mode={navigationType}"));
        }

        public void NavigateTo(string name, string street, string city, string state, string zip, string country, string countryCode, NavigationType navigationType)
        {
            var address = $"{street}, {city}, {state} {zip}, {country}";
            Phone.Current.Open($"geo:0,0?q={Uri.EscapeDataString(address)}({Uri.EscapeDataString(name)})&mode={navigationType}");
        }
    }

    class AppVersion : IAppVersion
    {
        static Version Version => typeof(App).Assembly.GetName().Version;

        public string GetVersion() => Version.ToString(3);

        public int GetBuild() => Version.Revision;
    }

    class LocalNotifications : ILocalNotifications
    {
        public void Show(string title, string body, int id, DateTime notifyTime, int interval)
        {
            lock (Phone.Current.Notifications)
                Phone.Current.Notifications[id] = $"{title}: {body} every {interval} s from {notifyTime:g}";
            Phone.Current.Print($"notification #{id} scheduled: {Phone.Current.Notifications[id]}");
        }

        public void Cancel(int id)
        {
            lock (Phone.Current.Notifications)
                Phone.Current.Notifications.Remove(id);
            Phone.Current.Print($"notification #{id} cancelled");
        }
    }

    class StoreReview : IStoreReview
    {
        public void OpenStoreReviewPage() => Phone.Current.Open("market://details?id=" + typeof(App).Assembly.GetName().Name);
    }

    class PicturePicker : IPicturePicker
    {
        public Task<Stream> GetImageStreamAsync()
        {
            var path = Phone.Current.PicturePath;
            return Task.FromResult<Stream>(path == null ? null : File.OpenRead(path));
        }
    }

    class Permissions : PermissionHelper
    {
        public bool hasLocationPermission() => Has("location");

        public void RequestLocationPermission() => Request("location");

        public bool hasCalendarPermission() => Has("calendar");

        public void RequestCalendarPermission() => Request("calendar");

        static bool Has(string permission)
        {
            lock (Phone.Current.GrantedPermissions)
                return Phone.Current.GrantedPermissions.Contains(permission);
        }

        /// <summary>
        /// The answer comes at once from GrantOnRequest, whereas on Android a request shows the
        /// user a dialog and the result arrives later in a callback.
        /// </summary>
        static void Request(string permission)
        {
            var granted = Phone.Current.GrantOnRequest;
            if (granted)
                lock (Phone.Current.GrantedPermissions)
                    Phone.Current.GrantedPermissions.Add(permission);
            Phone.Current.Print($"permission {permission}: {(granted ? "granted" : "denied")}");
        }
    }
}
