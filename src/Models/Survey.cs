using System;
using ElvaRa.Helpers;

namespace ElvaRa.Models
{
    /// <summary>
    /// A pending survey kept on the device until it is rated, when Complete turns true.
    /// </summary>
    public class Survey : BaseItem
    {
        public string Reason
        { get; set; }
        public string ReasonType
        { get; set; }
        public DateTime TimeReceived
        { get; set; }
        public bool Complete
        { get; set; }
    }
}
