/*
 * A record that ties a user (UserID, UserName) and a branch to a KStudy through the Study_FK
 * object property. It also holds preference content and type, scores, view time, and the shared
 * status, flow and audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class KStudyPreference
    {
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public Guid BranchID { get; set; }
        public string BranchName { get; set; }
        public Guid CompanyID { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public int? FileType { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public Guid KStudyPreferenceOID { get; set; }
        public int? OrderNo { get; set; }
        public string Page { get; set; }
        public string PreferContent { get; set; }
        public int? PreferType { get; set; }
        public double? RealScore { get; set; }
        public double? Score { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Study_FK holds the KStudy object itself, while StudyName is kept as its own string
        /// beside it.
        /// </summary>
        public KStudy Study_FK { get; set; }
        public string StudyName { get; set; }
        /// <summary>
        /// Sys_Creater is a nullable Guid here, unlike the non-nullable one in KStudy and
        /// KLeaderBirth.
        /// </summary>
        public Guid? Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public Guid UserID { get; set; }
        public string UserName { get; set; }
        public int? ViewTime { get; set; }
        /// <summary>
        /// Text names of IsValid, PreferType, Study_FK and UserID for code that names properties by
        /// string; keep each in step with its property.
        /// </summary>
        public const string PropertyNameIsValid = "IsValid";
        public const string PropertyNamePreferType = "PreferType";
        public const string PropertyNameStudy_FK = "Study_FK";
        public const string PropertyNameUserID = "UserID";
    }
}
