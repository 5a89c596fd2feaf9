/*
 * Holds a review entry as plain settable properties: apply, develop, meeting and positive dates,
 * meeting attendees, a teacher with an opinion, a party opinion, the organization and the user. It
 * has no logic. One constant gives the UserOID property name.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PartyJoin11
    {
        public DateTime? ApplyTime { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? DevelopTime { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public DateTime? FinishTime { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFinished { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        /// <summary>
        /// MeetingPeople is a single string; this class sets no format for listing several people.
        /// </summary>
        public string MeetingPeople { get; set; }
        public string MeetingSuggestion { get; set; }
        public DateTime? MeetingTime { get; set; }
        public int? OrderNo { get; set; }
        public string OrgName { get; set; }
        public Guid OrgOID { get; set; }
        public Guid PartyJoin11OID { get; set; }
        public string PartySuggestion { get; set; }
        /// <summary>
        /// ApplyTime, DevelopTime, MeetingTime and PositiveTime are independent DateTime? values
        /// with no ordering enforced.
        /// </summary>
        public DateTime? PositiveTime { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string TeacherName { get; set; }
        public Guid TeacherOID { get; set; }
        public string TeacherSuggestion { get; set; }
        public string Title { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// UserOID is a Guid here but a string in PartyJoin01, so moving a value between the two
        /// needs Guid parsing or formatting.
        /// </summary>
        public Guid UserOID { get; set; }
        /// <summary>
        /// Holds the literal name of UserOID and must change with that property.
        /// </summary>
        public const string PropertyNameUserOID = "UserOID";
    }
}
