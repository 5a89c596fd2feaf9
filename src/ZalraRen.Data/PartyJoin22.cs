/*
 * Holds one PartyJoin22 record as plain properties: personal details such as birth date, gender
 * and an opinion and peoples string, three branch references each with a name and a time, and the
 * common backup, flag and audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PartyJoin22
    {
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public DateTime? CalendarBirth { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public DateTime? FinishTime { get; set; }
        /// <summary>
        /// Gender is a nullable bool, so it has three states (true, false, null); the class defines
        /// no mapping from these states to labels.
        /// </summary>
        public bool? Gender { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFinished { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        /// <summary>
        /// The Js, QdFz and QdJr groups each pair a non-nullable branch Guid with a name string and
        /// a nullable time, so an unreached step is visible through a null time, not through the
        /// Guid.
        /// </summary>
        public Guid JsPartyBranch_FK { get; set; }
        public string JsPartyBranchName { get; set; }
        public DateTime? JsPartyBranchTime { get; set; }
        public string Opinion { get; set; }
        public int? OrderNo { get; set; }
        public Guid PartyJoin22OID { get; set; }
        /// <summary>
        /// Peoples is free text; the class places no format on it.
        /// </summary>
        public string Peoples { get; set; }
        public Guid QdFzPartyBranch_FK { get; set; }
        public string QdFzPartyBranchName { get; set; }
        public DateTime? QdFzPartyBranchTime { get; set; }
        public Guid QdJrPartyBranch_FK { get; set; }
        public string QdJrPartyBranchName { get; set; }
        public DateTime? QdJrPartyBranchTime { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public Guid UserID { get; set; }
        public string UserName { get; set; }
    }
}
