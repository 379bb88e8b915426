/*
 * Plain record of a department location with its ids, contact numbers and postal address as
 * settable properties.
 */
using ElvaRa.Helpers;

namespace ElvaRa.Models
{
    public class Department : BaseItem
    {
        /// <summary>
        /// DepartmentId and BatchId are plain ints and read 0 until set.
        /// </summary>
        public int DepartmentId { get; set; }
        public int BatchId { get; set; }
        /// <summary>
        /// LocationCode and LocationDesc are free text; nothing here checks them.
        /// </summary>
        public string LocationCode { get; set; }  
        public string LocationDesc { get; set;  }
        public string PhoneNumber { get; set; }
        public string FaxNumber { get; set; }
        public string AltPhoneNumber { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string Locality { get; set; } 
        public string StateProvinceName { get; set; }
        public string ZipPostal { get; set; }

    }
}
