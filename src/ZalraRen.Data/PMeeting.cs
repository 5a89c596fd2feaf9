/*
 * Holds one meeting record as auto-properties: name, theme, type, address, content and conclusion
 * text, planned and actual start and finish times, presenter and recorder names with Guids, a QR
 * code string, a score pair, and workflow flags. PMeetingIssue, PFeeUsage and PMonthlyStudyPlan
 * carry a Guid PMeeting_FK of the same type as PMeetingOID, and each keeps its own meeting name
 * string. Six constants give property names as strings.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PMeeting
    {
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
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsJoined { get; set; }
        public bool? IsPublic { get; set; }
        public bool? IsReport { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public DateTime? JoinedTime { get; set; }
        public string MeetingAddr { get; set; }
        public string MeetingConclusion { get; set; }
        public string MeetingContent { get; set; }
        public string MeetingName { get; set; }
        public string MeetingTheme { get; set; }
        public string MeetingType { get; set; }
        public int? OrderNo { get; set; }
        public Guid OrgID { get; set; }
        public string OrgName { get; set; }
        /// <summary>
        /// The planned times sit alongside RealStartTime and RealFinishTime, and nothing here
        /// checks their order, so consumers must handle each pair as given.
        /// </summary>
        public DateTime? PlanFinishTime { get; set; }
        public DateTime? PlanStartTime { get; set; }
        public Guid PMeetingOID { get; set; }
        public string Presenter { get; set; }
        /// <summary>
        /// A non-nullable Guid paired with the Presenter name string; the two are set separately
        /// and can disagree.
        /// </summary>
        public Guid PresenterID { get; set; }
        /// <summary>
        /// Stored as a string, and nothing here generates or checks it.
        /// </summary>
        public string QRcode { get; set; }
        public DateTime? RealFinishTime { get; set; }
        public double? RealScore { get; set; }
        public DateTime? RealStartTime { get; set; }
        public string Recorder { get; set; }
        public Guid RecorderID { get; set; }
        public double? Score { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Nullable here, unlike EditUserId above it.
        /// </summary>
        public Guid? Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public const string PropertyNameCompanyID = "CompanyID";
        public const string PropertyNameIsPublic = "IsPublic";
        public const string PropertyNameMeetingName = "MeetingName";
        public const string PropertyNameMeetingType = "MeetingType";
        public const string PropertyNameOrgID = "OrgID";
        public const string PropertyNamePresenterID = "PresenterID";
    }
}
