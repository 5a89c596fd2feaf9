/*
 * Holds one monthly study plan as auto-properties: title, content and style, planned start and end
 * dates, and year and month as strings. It also has a plan-type Guid, branch and person fields
 * stored as name plus Guid pairs, and references to an annual plan and a meeting with copied
 * names. Nothing here is derived or validated.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PMonthlyStudyPlan
    {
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
        public Guid EntityType { get; set; }
        public string GeneralPartyBranch { get; set; }
        public Guid GeneralPartyBranchID { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string MeetingName { get; set; }
        /// <summary>
        /// Year and Month are strings kept separate from PlanStartDate and PlanEndDate, and nothing
        /// here keeps them consistent.
        /// </summary>
        public string Month { get; set; }
        public string MonthlyStudyTitle { get; set; }
        public int? OrderNo { get; set; }
        public string Participants { get; set; }
        public string PartyBranch { get; set; }
        public Guid PartyBranchID { get; set; }
        public string PersonInCharge { get; set; }
        public Guid PersonInChargeID { get; set; }
        public string PlanContent { get; set; }
        /// <summary>
        /// Nullable dates, with no ordering between start and end enforced here.
        /// </summary>
        public DateTime? PlanEndDate { get; set; }
        public DateTime? PlanStartDate { get; set; }
        /// <summary>
        /// A Guid rather than a string like StudyStyle, so comparing plan types means comparing
        /// Guids.
        /// </summary>
        public Guid PlanType { get; set; }
        /// <summary>
        /// Has the same type as PMeeting.PMeetingOID and is paired with MeetingName, which is a
        /// separate copy.
        /// </summary>
        public Guid PMeeting_FK { get; set; }
        public Guid PMonthlyStudyPlanOID { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public string StudyStyle { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string Year { get; set; }
    }
}
