/*
 * Holds an application entry as plain settable properties: apply date, linked application form and
 * personal introduction Guids, party and organization identifiers with names, the applicant's name
 * and string identifier, and finish state. It has no logic. Three constants give property names as
 * strings.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PartyJoin01
    {
        public DateTime? ApplyDate { get; set; }
        /// <summary>
        /// ApplyForm_FK and PersonalIntro_FK are non-nullable Guids, so an unlinked record holds
        /// Guid.Empty, not null.
        /// </summary>
        public Guid ApplyForm_FK { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public Guid CompanyID { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public DateTime? FinishTime { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        /// <summary>
        /// IsFinished and FinishTime are set separately; setting one does not set the other.
        /// </summary>
        public bool? IsFinished { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public string OrgName { get; set; }
        public Guid OrgOID { get; set; }
        public Guid PartyID { get; set; }
        public Guid PartyJoin01OID { get; set; }
        public string PartyName { get; set; }
        public Guid PersonalIntro_FK { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// UserOID is a string here, while PartyJoin11 declares UserOID as a Guid, so the same name
        /// has different types across these records.
        /// </summary>
        public string UserOID { get; set; }
        /// <summary>
        /// Each constant must match CompanyID, OrgOID or UserName exactly, and a property rename
        /// does not update it.
        /// </summary>
        public const string PropertyNameCompanyID = "CompanyID";
        public const string PropertyNameOrgOID = "OrgOID";
        public const string PropertyNameUserName = "UserName";
    }
}
