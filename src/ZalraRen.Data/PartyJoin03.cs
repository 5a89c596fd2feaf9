/*
 * Holds a personal and review record as plain settable properties. It covers birth, native place,
 * group, post and key dates, plus opinions from a branch and a referee, and a secretary. Each
 * person is stored as a Guid next to a name string. There is no logic or property-name constant.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PartyJoin03
    {
        public DateTime? ApplyJoinPartyTime { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public DateTime? BranchDate { get; set; }
        public string BranchOpinion { get; set; }
        /// <summary>
        /// CalendarBirth, JoinYouthLeagueTime and ApplyJoinPartyTime are separate DateTime? values
        /// with no ordering check between them.
        /// </summary>
        public DateTime? CalendarBirth { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public DateTime? FinishTime { get; set; }
        /// <summary>
        /// Gender is a bool?, so it has three states: null, true and false. This class does not
        /// define which value stands for which.
        /// </summary>
        public bool? Gender { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFinished { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public DateTime? JoinYouthLeagueTime { get; set; }
        public string NativePlace { get; set; }
        public int? OrderNo { get; set; }
        public Guid OrgID { get; set; }
        public string OrgName { get; set; }
        public Guid PartyJoin03OID { get; set; }
        public string Peoples { get; set; }
        public string Post { get; set; }
        public DateTime? ReferDate { get; set; }
        /// <summary>
        /// RefereeID and SecretaryID are Guids paired with name strings; each pair is set
        /// separately, so a name is not looked up from its Guid.
        /// </summary>
        public Guid RefereeID { get; set; }
        public string RefereeName { get; set; }
        /// <summary>
        /// RefereeOpinoin is spelled this way in code; string references to it must use that exact
        /// spelling.
        /// </summary>
        public string RefereeOpinoin { get; set; }
        public Guid SecretaryID { get; set; }
        public string SecretaryName { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public Guid UserID { get; set; }
        public string UserName { get; set; }
    }
}
