using ElvaRa.Models;
using Xamarin.Forms.Maps;

namespace ElvaRa.Controls
{
    /// <summary>
    /// A map pin that keeps the Location it marks, so a tap can find its record.
    /// </summary>
    public class CustomPin : Pin
    {
        public Location location { get; set; }
    }
}
