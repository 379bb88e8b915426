using System;

namespace ElvaRa.Controls
{
    /// <summary>
    /// Notifications the phone shows on its own schedule. Show starts one at notifyTime and
    /// repeats it every interval seconds; Cancel stops every notification with that id.
    /// </summary>
    public interface ILocalNotifications
    {
        void Show(string title, string body, int id, DateTime notifyTime, int interval);
        void Cancel(int id);
    }
}
