/*
 * Facility entry with an optional wait time in minutes, an optional location id and a linked
 * Location object.
 */
using Xamarin.Forms;

namespace ElvaRa.Models
{
    public class ExpressCare 
    {
        public string FacilityName
        { get; set; }
        /// <summary>
        /// Null here is distinct from a wait of 0 minutes.
        /// </summary>
        public int? WaitMins { get; set; }
        public int? LocationID { get; set; }

        public Location location { get; set; }

    }
}
