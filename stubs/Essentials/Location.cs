// Stand-in for Xamarin.Essentials' Geolocation and Share. The GPS fix and whether location
// services are on are settings of the stand-in (null: no fix; off: a request fails); a share is
// printed and kept as the last one.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Default,
        Lowest,
        Low,
        Medium,
        High,
        Best
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Altitude { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// The phone's current GPS fix, a setting of the stand-in; null when it has none.
        /// </summary>
        public static Location CurrentLocation { get; set; }

        /// <summary>
        /// Whether the phone's location services are on, a setting of the stand-in.
        /// </summary>
        public static bool IsEnabled { get; set; } = true;

        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            if (!IsEnabled)
                return Task.FromException<Location>(new FeatureNotEnabledException("Location services are off."));
            return Task.FromResult(CurrentLocation);
        }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message)
        {
        }
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        public static ShareTextRequest LastRequest { get; private set; }

        public static Task RequestAsync(ShareTextRequest request)
        {
            LastRequest = request;
            Console.WriteLine($"share: {request.Title}: {request.Text} {request.Uri}");
            return Task.CompletedTask;
        }
    }
}
