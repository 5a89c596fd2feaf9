/*
 * Holds one advice record as plain auto-properties with no logic, so each value is whatever the
 * caller or data layer last assigned. Besides its text fields it carries hit tallies, two double
 * scores and the flag and audit columns that recur across these classes. PAdviceOID, CompanyID,
 * EditUserId and Sys_Creater are non-nullable Guids and so can never be null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PAdvice
    {
        public string AdviceContent { get; set; }
        public string AdviceName { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        /// <summary>
        /// The hit counts are int?, so an unset tally stays null rather than 0; for example, BadHit
        /// + GoodHit is null when either side is null.
        /// </summary>
        public int? BadHit { get; set; }
        public string Benefit { get; set; }
        public bool? CanComment { get; set; }
        public Guid CompanyID { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public int? GoodHit { get; set; }
        public int? HitRate { get; set; }
        public int? IDN { get; set; }
        public string Implementation { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsPublic { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string Opinion { get; set; }
        public int? OrderNo { get; set; }
        public Guid PAdviceOID { get; set; }
        public int? PV { get; set; }
        public double? RealScore { get; set; }
        public double? Score { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
    }
}
