/*
 * Holds a talk record: theme, time, place, host and post, and the connect user as ConnecUserID
 * plus ConnectUserName. The company, branch and organization are each given as a Guid, with a name
 * string beside the branch and organization Guids. It also stores double? scores and a participant
 * count held as text.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PConnectPeople
    {
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public Guid BranchID { get; set; }
        public string BranchName { get; set; }
        public Guid CompanyID { get; set; }
        public string ConnectUserName { get; set; }
        public Guid ConnecUserID { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string Host { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public Guid OrgID { get; set; }
        public string OrgName { get; set; }
        /// <summary>
        /// ParticipantsNumber is a string, not an int, so code that totals participants must parse
        /// it and handle text that is not a number; for example, int.TryParse returns false for
        /// "abc".
        /// </summary>
        public string ParticipantsNumber { get; set; }
        public Guid PConnectPeopleOID { get; set; }
        public string PConnectPeopleTheme { get; set; }
        public string Post { get; set; }
        public double? RealScore { get; set; }
        public double? Score { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string TalkedUserType { get; set; }
        public string TalkingAddr { get; set; }
        public DateTime? TalkingTime { get; set; }
        /// <summary>
        /// These seven constants are literal copies of property names, so renaming BranchID,
        /// CompanyID, OrgID, PConnectPeopleTheme, StartFlowFlag, Sys_Creater or TalkedUserType
        /// requires updating the matching string.
        /// </summary>
        public const string PropertyNameBranchID = "BranchID";
        public const string PropertyNameCompanyID = "CompanyID";
        public const string PropertyNameOrgID = "OrgID";
        public const string PropertyNamePConnectPeopleTheme = "PConnectPeopleTheme";
        public const string PropertyNameStartFlowFlag = "StartFlowFlag";
        public const string PropertyNameSys_Creater = "Sys_Creater";
        public const string PropertyNameTalkedUserType = "TalkedUserType";
    }
}
