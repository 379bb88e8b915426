namespace ElvaRa.Controls
{
    /// <summary>
    /// A short message over the current page, given by the platform.
    /// </summary>
    public interface IToastMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }
}
