using Xamarin.Forms;

namespace ElvaRa.Controls
{
    public enum ErrorDisplay
    {
        Underline,
        None
    }

    /// <summary>
    /// An entry with a floating label and room for an error message under it.
    /// </summary>
    public class XfxEntry : Entry
    {
        public string ErrorText { get; set; }
        public ErrorDisplay ErrorDisplay { get; set; }
    }

    /// <summary>
    /// An entry drawn without border, so it reads like a label.
    /// </summary>
    public class LabelEntry : Entry
    {
    }

    /// <summary>
    /// A frame drawn as a raised card.
    /// </summary>
    public class MaterialFrame : Frame
    {
    }

    /// <summary>
    /// A web view that grows to the height of its content.
    /// </summary>
    public class ExtendedWebView : WebView
    {
    }
}
