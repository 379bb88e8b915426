namespace ElvaRa.Models
{
    /// <summary>
    /// One menu entry or home tile; Id decides which page it opens. Visible and TextColor are
    /// kept as text.
    /// </summary>
    public class HomeMenuItem
    {
        public MenuItemType Id
        { get; set; }
        public string Title
        { get; set; }
        public string Icon
        { get; set; }
        public string Visible
        { get; set; }
        public string TextColor
        { get; set; }
    }
}
