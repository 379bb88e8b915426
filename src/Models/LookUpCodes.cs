/*
 * Lookup record that pairs a display Name with a ParagonName and ParagonID, tagged with a
 * CodeType.
 */
using ElvaRa.Helpers;
using Xamarin.Forms;

namespace ElvaRa.Models
{
    public class LookUpCodes : BaseItem
    {
        public string Name
        { get; set; }
        public string ParagonName
        { get; set; }
        public int ParagonID
        { get; set; }
        public CodeType CodeType
        { get; set; }
    }
}
