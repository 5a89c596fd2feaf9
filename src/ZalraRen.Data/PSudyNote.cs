/*
 * Holds a study note as plain settable properties. It is linked by Guid to an annual plan, a
 * monthly plan and a monthly content item, and each Guid is stored next to a copy of that item's
 * name. It also carries the writer, organization, scores, submit time and a validity window. There
 * is no logic, so nothing keeps the stored names in step with the linked Guids.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PSudyNote
    {
        /// <summary>
        /// Each _FK Guid and its Name string are set separately; changing AnnualStudyPlan_FK does
        /// not change AnnualStudyPlanName.
        /// </summary>
        public Guid AnnualStudyPlan_FK { get; set; }
        public string AnnualStudyPlanName { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public Guid CompanyID { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsOverdue { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public Guid MonthlyStudyPlan_FK { get; set; }
        public string MonthlyStudyPlanName { get; set; }
        public Guid MonthStudyContent_FK { get; set; }
        public string MonthStudyContentName { get; set; }
        public string NoteTitle { get; set; }
        public int? OrderNo { get; set; }
        public Guid OrgID { get; set; }
        public string OrgName { get; set; }
        public Guid PSudyNoteOID { get; set; }
        public double? RealScore { get; set; }
        public double? Score { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public string StudyType { get; set; }
        public DateTime? SubmitTime { get; set; }
        /// <summary>
        /// Sys_Creater is Guid? here, unlike the non-nullable Guid in the other records of this
        /// set, so an unset creator is null rather than Guid.Empty.
        /// </summary>
        public Guid? Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public Guid UserID { get; set; }
        public string UserName { get; set; }
        public DateTime? ValidFinishTime { get; set; }
        /// <summary>
        /// ValidStartTime and ValidFinishTime are both optional, and nothing here checks that the
        /// start comes before the finish.
        /// </summary>
        public DateTime? ValidStartTime { get; set; }
        /// <summary>
        /// The seven constants each hold the exact name of a property; they are plain strings, so
        /// renaming a property leaves its constant naming a property that no longer exists.
        /// </summary>
        public const string PropertyNameCompanyID = "CompanyID";
        public const string PropertyNameNoteTitle = "NoteTitle";
        public const string PropertyNameOrgID = "OrgID";
        public const string PropertyNameStudyType = "StudyType";
        public const string PropertyNameSubmitTime = "SubmitTime";
        public const string PropertyNameSys_CreateTime = "Sys_CreateTime";
        public const string PropertyNameUserID = "UserID";
    }
}
