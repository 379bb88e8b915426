namespace ElvaRa.Controls
{
    /// <summary>
    /// Hands off to another app on the phone.
    /// </summary>
    public interface ILaunchApp
    {
        /// <summary>
        /// Launches the app with this id, or opens its store page when it isn't installed.
        /// </summary>
        void Show(string appId);

        /// <summary>
        /// Opens the link in the app that handles it; false when no app does.
        /// </summary>
        bool Open(string uri);
    }
}
