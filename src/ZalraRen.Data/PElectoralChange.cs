/*
 * Holds an electoral change record keyed by ElectionOID. It stores candidate text, election
 * content and type, request and reply instructions, a report date, a meeting link, Scrutineers and
 * VoteCounter as Guid? values paired with name strings, and a set of int? vote and member counts.
 * Unlike in PElection, the meeting link and user fields here are nullable, so an unset meeting or
 * counter reads as null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PElectoralChange
    {
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public int? BackVote { get; set; }
        public string Candidate { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string ElectionContent { get; set; }
        [Key]
        public Guid ElectionOID { get; set; }
        public string ElectionReturns { get; set; }
        public string ElectionTitle { get; set; }
        public string ElectionType { get; set; }
        public int? IDN { get; set; }
        public int? InvalidVote { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsPublic { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string MeetingName { get; set; }
        public int? OrderNo { get; set; }
        public Guid? OrgID { get; set; }
        public string OrgName { get; set; }
        public string OtherCandidate { get; set; }
        /// <summary>
        /// The PartyMber counts and the vote counts are independent int? fields with no checks
        /// between them. A value such as ValidVote + InvalidVote that differs from BackVote is
        /// stored as given, so the caller must compute and check any total or balance.
        /// </summary>
        public int? PartyMber { get; set; }
        public int? PartyMberArrive { get; set; }
        public int? PartyMberLeave { get; set; }
        public int? PartyMberRight { get; set; }
        public Guid? PMeeting_FK { get; set; }
        public string ReplyInstructions { get; set; }
        public DateTime? ReportDate { get; set; }
        public string RequestInstructions { get; set; }
        public Guid? Scrutineers { get; set; }
        public string ScrutineersName { get; set; }
        public int? SendVote { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid? Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public int? ValidVote { get; set; }
        public Guid? VoteCounter { get; set; }
        public string VoteCounterName { get; set; }
    }
}
