using System;

namespace ElvaRa.Models
{
    /// <summary>
    /// A survey as the server sends it when pending and as it is posted back once rated.
    /// </summary>
    public class SurveySubmission
    {
        public string Reason
        { get; set; }
        public string ReasonType
        { get; set; }
        public int Rating
        { get; set; }
        public string Comments
        { get; set; }
        public DateTime? SurveySendDate
        { get; set; }
        public DateTime? SurveyCompletedDate
        { get; set; }
        public string DeviceID
        { get; set; }
    }
}
