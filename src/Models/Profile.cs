/*
 * Person profile record with abbreviated property names; the coded fields and the birth timestamp
 * are nullable, and the rest are strings.
 */
using ElvaRa.Helpers;
using System;
using Xamarin.Forms;

namespace ElvaRa.Models
{
    public class Profile : BaseItem
    {
        public string fst_nm
        { get; set; }
        public string mid_nm
        { get; set; }
        public string lst_nm
        { get; set; }
        public int? sex_cd
        { get; set; }
        public int? rac_cd
        { get; set; }
        public string cal_nm
        { get; set; }
        public DateTime? bth_ts
        { get; set; }
        public string e_mail_adr
        { get; set; }
        public string vet_sta_fg
        { get; set; }
        public int? mry_sta_cd
        { get; set; }
        /// <summary>
        /// The phone number is held in three separate string parts.
        /// </summary>
        public string phn_ara_cd
        { get; set; }
        public string phn_exc_no
        { get; set; }
        public string phn_lcl_no
        { get; set; }
        public string adr_str_1
        { get; set; }
        public string adr_str_2
        { get; set; }
        public string cty_nm
        { get; set; }
        /// <summary>
        /// ste_cd is a nullable int, while zip_cd is text, so leading zeros survive only in the
        /// zip.
        /// </summary>
        public int? ste_cd
        { get; set; }
        public string zip_cd
        { get; set; }
    }
}
