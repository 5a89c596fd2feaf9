/*
 * Holds a personal record with meeting details as plain settable properties. It covers birth and
 * age, work and youth league dates and post, and a developer person. It also holds an optional
 * linked meeting with time, content and attendees, and an organization department opinion with its
 * time. It has no logic. One constant gives the UserID property name.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PartyJoin05
    {
        /// <summary>
        /// Age is an int? stored beside CalendarBirth rather than computed from it, so the two can
        /// disagree; an instance with CalendarBirth set and Age never assigned still reports null.
        /// </summary>
        public int? Age { get; set; }
        public DateTime? ApplyJoinPartyTime { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public DateTime? CalendarBirth { get; set; }
        public bool? DelFlag { get; set; }
        public Guid DeveloperID { get; set; }
        public string DeveloperName { get; set; }
        public string Edication { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public DateTime? FinishTime { get; set; }
        public bool? Gender { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFinished { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public DateTime? JoinCompanyTime { get; set; }
        public DateTime? JoinWorkTime { get; set; }
        public DateTime? JoinYouthLeagueTime { get; set; }
        /// <summary>
        /// Meeting_FK is a Guid?, so an unlinked meeting is null, whereas most _FK properties in
        /// these records are non-nullable Guids that default to Guid.Empty.
        /// </summary>
        public Guid? Meeting_FK { get; set; }
        /// <summary>
        /// MeetingAttendeesID and MeetingAttendeesName are single strings; this class sets no
        /// format for holding more than one attendee.
        /// </summary>
        public string MeetingAttendeesID { get; set; }
        public string MeetingAttendeesName { get; set; }
        public string MeetingContent { get; set; }
        public string MeetingName { get; set; }
        public DateTime? MeetingTime { get; set; }
        public string NativePlace { get; set; }
        public int? OrderNo { get; set; }
        public string OrgDeptOpinion { get; set; }
        /// <summary>
        /// OrgDeptOpinionTime is separate from OrgDeptOpinion and is not set when the opinion text
        /// changes.
        /// </summary>
        public DateTime? OrgDeptOpinionTime { get; set; }
        public Guid OrgID { get; set; }
        public string OrgName { get; set; }
        public Guid PartyID { get; set; }
        public Guid PartyJoin05OID { get; set; }
        public string PartyName { get; set; }
        public string Peoples { get; set; }
        public string Post { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public Guid UserID { get; set; }
        public string UserName { get; set; }
        public string WorkTitle { get; set; }
        public string YouthLeaguePost { get; set; }
        /// <summary>
        /// Holds the literal name of UserID and has to change with that property.
        /// </summary>
        public const string PropertyNameUserID = "UserID";
    }
}
