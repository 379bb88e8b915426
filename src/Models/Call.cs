/*
 * Plain record of a scheduled patient call, holding identity, visit, discharge and scheduling
 * details, with no logic of its own.
 */
using ElvaRa.Helpers;
using System;
using Xamarin.Forms;

namespace ElvaRa.Models
{
    public class Call : BaseItem
    {
        public string FirstName
        { get; set; }
        public string LastName
        { get; set; }
        /// <summary>
        /// Age is kept as text, not as a number.
        /// </summary>
        public string Age
        { get; set; }
        public string Mrn { get; set; }
        public string Status
        { get; set; }
        public string Visitnumber
        { get; set; }
        public DateTime DischargeDate
        { get; set; }
        public string Unit
        { get; set; }
        public int Attempt
        { get; set; }
        public string Physician
        { get; set; }
        public string Language
        { get; set; }
        public DateTime ScheduledCall
        { get; set; }
        public string Diagnosis
        { get; set; }
        public string SpecialQuestiions
        { get; set; }
        public string PreferedTime
        { get; set; }
        /// <summary>
        /// DOB is text, while DischargeDate, ScheduledCall and LastCall are non-nullable DateTime
        /// values that hold DateTime.MinValue until set.
        /// </summary>
        public string DOB
        { get; set; }
        public DateTime LastCall
        { get; set; }
        public string Condition
        { get; set; }
    }
}
