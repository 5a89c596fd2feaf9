/*
 * Holds one collected text item as plain settable properties: author, title, URL, content,
 * counters and a crawl time. It has no logic, validation or defaults beyond those of each
 * property's type.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PPublicOpinoin
    {
        public string Author { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public int? BadHit1 { get; set; }
        public DateTime? CrawlingTime { get; set; }
        public int? GoodHit1 { get; set; }
        public string OpinoinContent { get; set; }
        public Guid PPublicOpinoinOID { get; set; }
        /// <summary>
        /// PublicDate is a string while CrawlingTime is a DateTime?, so the two cannot be compared
        /// or sorted by date without parsing PublicDate first.
        /// </summary>
        public string PublicDate { get; set; }
        /// <summary>
        /// PV, GoodHit1 and BadHit1 are int? and start as null; adding to a null value stays null,
        /// so PV + 1 is null until PV is first set.
        /// </summary>
        public int? PV { get; set; }
        public Guid Sys_Creater { get; set; }
        public string Title { get; set; }
        public string URL { get; set; }
    }
}
