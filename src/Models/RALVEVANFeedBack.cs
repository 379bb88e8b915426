using System;

namespace ElvaRa.Models
{
    /// <summary>
    /// Feedback as posted; the service fills in DeviceType and DeviceID.
    /// </summary>
    public class RALVEVANFeedBack
    {
        public string FirstName
        { get; set; }
        public string LastName
        { get; set; }
        public string Email
        { get; set; }
        public string Topic
        { get; set; }
        public string Message
        { get; set; }
        public DateTime CreationDate
        { get; set; }
        public string DeviceType
        { get; set; }
        public string DeviceID
        { get; set; }
    }
}
