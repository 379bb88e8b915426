using ElvaRa.Helpers;

namespace ElvaRa.Models
{
    /// <summary>
    /// Identifier holds the server's id, which wait times refer to. Latitude, Longitude and
    /// ListOrder are nullable, so a missing value stays null.
    /// </summary>
    public class Location : BaseItem
    {
        public int Identifier
        { get; set; }
        public string Name
        { get; set; }
        public string Street
        { get; set; }
        public string Street2
        { get; set; }
        public string City
        { get; set; }
        public string State
        { get; set; }
        public string Zip
        { get; set; }
        public string PhoneNumber
        { get; set; }
        public string NewPatientPhoneNumber
        { get; set; }
        public string Picture
        { get; set; }
        public string OperationHoursLine1
        { get; set; }
        public string OperationHoursLine2
        { get; set; }
        public string OperationHoursLine3
        { get; set; }
        public double? Latitude
        { get; set; }
        public double? Longitude
        { get; set; }
        public int? ListOrder
        { get; set; }
    }
}
