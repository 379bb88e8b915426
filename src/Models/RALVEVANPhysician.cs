/*
 * Physician record deserialized by start_getPhysicians, which puts a placeholder image name in an
 * empty PictureURL and formats PPhone; every other field is taken unchanged from the JSON.
 */
namespace ElvaRa.Models
{
    public class RALVEVANPhysician
    {
        public int Id
        { get; set; }
        public string PhysicianName
        { get; set; }
        public string Title
        { get; set; }
        public string PictureURL
        { get; set; }
        public string POfficeName
        { get; set; }
        public string PAddress1
        { get; set; }
        public string PAddress2
        { get; set; }
        public string PCity
        { get; set; }
        public string PState
        { get; set; }
        public string PZipCode
        { get; set; }
        public string PPhone
        { get; set; }
        public string PrimarySpecialtiesBoardCertified
        { get; set; }
        public string PrimarySpecialtiesNOTBoardCertified
        { get; set; }
        public string HealowURL
        { get; set; }
        /// <summary>
        /// Active and BRGP are nullable, so a missing or null JSON value stays null instead of
        /// becoming false.
        /// </summary>
        public bool? Active
        { get; set; }
        /// <summary>
        /// AverageRating is text, not a number.
        /// </summary>
        public string AverageRating
        { get; set; }
        public bool? BRGP { get; set; }
        public string PageUrl { get; set; }
    }
}
