/*
 * Plain allergy record with name, reaction and treatment text; IsActive starts true on every new
 * instance, including those from the empty constructor.
 */
using ElvaRa.Helpers;
using Xamarin.Forms;

namespace ElvaRa.Models
{
    public class Allergy : BaseItem
    {
        public string Name
        { get; set; }
        public string Reaction
        { get; set; }
        public string Treatment
        { get; set; }
        public bool IsActive
        { get; set; } = true;
        
        public Allergy()
        {

        }
    }
}
