using ElvaRa.Models;

namespace ElvaRa.Controls
{
    /// <summary>
    /// Starts directions in the phone's maps app, to a point or to an address.
    /// </summary>
    public interface IExternalMaps
    {
        void NavigateTo(string name, double latitude, double longitude, NavigationType navigationType);
        void NavigateTo(string name, string street, string city, string state, string zip, string country, string countryCode, NavigationType navigationType);
    }
}
