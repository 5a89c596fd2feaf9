/*
 * Holds one PartyJoin19 record describing a meeting: title, time, site, abstract and content, the
 * branch, recorder, presenter, attendees and absentees, plus the common backup strings, flags and
 * audit fields. The class only stores values and checks none of them.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PartyJoin19
    {
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        /// <summary>
        /// CheckMark is a nullable int kept beside the nullable bool IsChecked; nothing in the
        /// class ties the two together.
        /// </summary>
        public int? CheckMark { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public DateTime? FinishTime { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFinished { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        /// <summary>
        /// Meeting_FK is a string, while PartyBranch_FK is a Guid, so the two foreign values are
        /// compared and stored differently.
        /// </summary>
        public string Meeting_FK { get; set; }
        public string MeetingAbstract { get; set; }
        /// <summary>
        /// Attendee and absentee IDs and names are each one string; the class defines no separator
        /// and does not keep the ID and name strings matched.
        /// </summary>
        public string MeetingAttendeesID { get; set; }
        public string MeetingAttendeesName { get; set; }
        public string MeetingContent { get; set; }
        /// <summary>
        /// MeetingRecorderID and PresenterID are non-nullable Guids held apart from their name
        /// strings, so renaming a person does not update the stored names.
        /// </summary>
        public Guid MeetingRecorderID { get; set; }
        public string MeetingRecorderName { get; set; }
        public string MeetingSite { get; set; }
        public DateTime? MeetingTime { get; set; }
        public string MeetingVacateID { get; set; }
        public string MeetingVacateName { get; set; }
        public int? OrderNo { get; set; }
        public Guid PartyBranch_FK { get; set; }
        public string PartyBranchName { get; set; }
        public string PartyJoin19Content { get; set; }
        public Guid PartyJoin19OID { get; set; }
        public string Presenter { get; set; }
        public Guid PresenterID { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string Title { get; set; }
        public Guid UserID { get; set; }
        public string UserName { get; set; }
    }
}
