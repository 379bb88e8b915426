using System;

namespace ElvaRa.Models
{
    /// <summary>
    /// A surgery case as the tracker lists it. isSubscribed is 1 when this device follows the
    /// case; the display fields keep their defaults until the service fills them in.
    /// </summary>
    public class SurgeryListing
    {
        public string CasIntID
        { get; set; }
        public string CasStaID
        { get; set; }
        public string CaseStatus
        { get; set; }
        public DateTime? ProcSchedStartDtTm
        { get; set; }
        public int isSubscribed
        { get; set; }
        public string StatusAnimation
        { get; set; }
        public string SubscribedText
        { get; set; } = "Not Subscribed";
        public string SubscribedColor
        { get; set; } = "#808080";
    }
}
