/*
 * A record keyed by the Guid PLeaderBirthOID, with a name, birth and death dates, introductions, a
 * head image, a view count and the shared status, flow and audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class KLeaderBirth
    {
        /// <summary>
        /// Backup1 to Backup5 are untyped string fields with no constraint.
        /// </summary>
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        /// <summary>
        /// Birthday and DieDate are nullable, so either may be absent.
        /// </summary>
        public DateTime? Birthday { get; set; }
        public string BriefIntro { get; set; }
        public Guid CompanyID { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? DieDate { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string HeadImg { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string Leader { get; set; }
        public string LifeIntro { get; set; }
        public int? OrderNo { get; set; }
        [Key]
        public Guid PLeaderBirthOID { get; set; }
        public int? PV { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Sys_Creater is a non-nullable Guid here, while KStudyPreference.Sys_Creater is nullable.
        /// </summary>
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
    }
}
