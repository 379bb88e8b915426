using ElvaRa.Helpers;

namespace ElvaRa.Models
{
    /// <summary>
    /// A staff directory row. Department rows are read into the same shape, with the department
    /// name in LastName and its address in AssignmentTitle and LocationDesc.
    /// </summary>
    public class CorpDir : BaseItem
    {
        public string PersonCode { get; set; }
        public string FirstName { get; set; }
        public string MiddleInitial { get; set; }
        public string LastName { get; set; }
        public string AssignmentTitle { get; set; }
        public string PhoneNumber { get; set; }
        public string LocationDesc { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string Locality { get; set; }
        public string StateProvinceName { get; set; }
        public string ZipPostal { get; set; }
        public string Initials { get; set; }
        public string IconColor { get; set; }
    }
}
