/*
 * News article record filled from the News feed in GetScorpionData; PublishDate and Active are
 * nullable, so missing JSON values stay null.
 */
using ElvaRa.Helpers;
using System;

namespace ElvaRa.Models
{
    public class RALVEVANNews
    {
        public int Id
        { get; set; }
        public string ArticleName
        { get; set; }
        public string ArticleContent
        { get; set; }
        public DateTime? PublishDate
        { get; set; }
        public bool? Active
        { get; set; }

        public RALVEVANNews()
        {

        }
    }
}
