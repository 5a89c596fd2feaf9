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
        public string BackVote { get; set; }
        public string Candidate { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string ElectionContent { get; set; }
        public Guid? ElectionOID { get; set; }
        public string ElectionReturns { get; set; }
        public string ElectionTitle { get; set; }
        public string ElectionType { get; set; }
        public string IDN { get; set; }
        public string InvalidVote { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsPublic { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string MeetingName { get; set; }
        public int? OrderNo { get; set; }
        public string OrgID { get; set; }
        public string OrgName { get; set; }
        public string OtherCandidate { get; set; }
        public string PartyMber { get; set; }
        public string PartyMberArrive { get; set; }
        public string PartyMberLeave { get; set; }
        public string PartyMberRight { get; set; }
        public string PMeeting_FK { get; set; }
        public string ReplyInstructions { get; set; }
        public DateTime? ReportDate { get; set; }
        public string RequestInstructions { get; set; }
        public string Scrutineers { get; set; }
        public string ScrutineersName { get; set; }
        public string SendVote { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid? Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string ValidVote { get; set; }
        public string VoteCounter { get; set; }
        public string VoteCounterName { get; set; }
    }
}
