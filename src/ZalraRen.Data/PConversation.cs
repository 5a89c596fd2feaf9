/*
 * Holds a talk between a talker and a talked user, each stored as a Guid plus a name. It also
 * holds the talk time, place and content, the talked user's type, a Post string, and the company,
 * organization and party branch the talk belongs to.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PConversation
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
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public Guid OrgID { get; set; }
        public string OrgName { get; set; }
        public Guid PartyBranchID { get; set; }
        public string PartyBranchName { get; set; }
        public Guid PConversationOID { get; set; }
        public string Post { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        /// <summary>
        /// Only the talked side (TalkedUserID and TalkedUserType) has PropertyName constants at the
        /// end; TalkerUserID and TalkerUserName must be referred to by their literal spelling.
        /// </summary>
        public Guid TalkedUserID { get; set; }
        public string TalkedUserName { get; set; }
        public string TalkedUserType { get; set; }
        public Guid TalkerUserID { get; set; }
        public string TalkerUserName { get; set; }
        public string TalkingAddr { get; set; }
        public string TalkingContent { get; set; }
        public DateTime? TalkingTime { get; set; }
        public const string PropertyNameTalkedUserID = "TalkedUserID";
        public const string PropertyNameTalkedUserType = "TalkedUserType";
    }
}
