/*
 * Enumerates navigation modes; Default is zero, so unset values read as Default.
 */
#region Usings
#endregion

namespace ElvaRa.Models
{
    public enum NavigationType
    {
        Default,
        Driving,
        Walking
    }
}
