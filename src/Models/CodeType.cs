/*
 * Enumerates five categories of coded values, from sex through state.
 */
#region Usings
#endregion

namespace ElvaRa.Models
{
    public enum CodeType
    {
        Sex,
        Race,
        MaritalStatus,
        PhoneType,
        State
    }
}
