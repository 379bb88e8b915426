/*
 * Declares paired check and request operations for location and calendar permissions; the checks
 * return bool, the requests return nothing.
 */
#region Usings
#endregion

namespace ElvaRa.Helpers
{
    public interface PermissionHelper
    {
        bool hasLocationPermission();
        void RequestLocationPermission();
        bool hasCalendarPermission();
        void RequestCalendarPermission();
    }
}
