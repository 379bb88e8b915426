using System;

namespace ElvaRa.Models
{
    /// <summary>
    /// The dates and times are nullable, so missing JSON values stay null. StartTime and EndTime
    /// carry only a time of day that belongs to StartDate.
    /// </summary>
    public class RALVEVANEvent
    {
        public int Id
        { get; set; }
        public string EventName
        { get; set; }
        public string EventDescription
        { get; set; }
        public string EventAddress
        { get; set; }
        public string EventCity
        { get; set; }
        public string EventState
        { get; set; }
        public string EventZipCode
        { get; set; }
        public string Room
        { get; set; }
        public DateTime? StartDate
        { get; set; }
        public DateTime? StartTime
        { get; set; }
        public DateTime? EndTime
        { get; set; }
        public string EventURL
        { get; set; }
        public string Thumbnail
        { get; set; }
    }
}
