using ElvaRa.Helpers;

namespace ElvaRa.Models
{
    /// <summary>
    /// A home page slide. NavigationPage is a menu id; ExternalURL means the slide's button opens
    /// NavigationURL instead.
    /// </summary>
    public class WelcomeCarousel : BaseItem
    {
        public int NavigationPage
        { get; set; }
        public string NavigationURL
        { get; set; }
        public string ImageURL
        { get; set; }
        public string Title
        { get; set; }
        public string Description
        { get; set; }
        public string ButtonText
        { get; set; }
    }
}
