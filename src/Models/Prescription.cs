/*
 * Medication record whose dose, quantity, refill, route and supply fields are all strings, with
 * nullable dates and two flags.
 */
using ElvaRa.Helpers;
using System;
using Xamarin.Forms;

namespace ElvaRa.Models
{
    public class Prescription : BaseItem
    {
        public string NDCCode
        { get; set; }
        public DateTime? PrescriptionDate
        { get; set; }
        public string PrescriptionDaysSupply
        { get; set; }
        public string PrescriptionDescription
        { get; set; }
        public string PrescriptionFormulation
        { get; set; }
        public string PrescriptionFrequency
        { get; set; }
        public string PrescriptionInstructions
        { get; set; }
        public string PrescriptionQuantity
        { get; set; }
        public string PrescriptionRefills
        { get; set; }
        public string PrescriptionRoute
        { get; set; }
        public string PrescriptionStatus
        { get; set; }
        public string PrescriptionStrength
        { get; set; }
        public string Provider
        { get; set; }
        /// <summary>
        /// IsActive starts true on every new instance.
        /// </summary>
        public bool IsActive
        { get; set; } = true;
        /// <summary>
        /// PullDate is set to the local time when the object is created, so it stays non-null
        /// unless a caller clears it.
        /// </summary>
        public DateTime? PullDate
        { get; set; } = DateTime.Now;
        /// <summary>
        /// hasReminder starts false.
        /// </summary>
        public bool hasReminder
        { get; set; }
    }
}
