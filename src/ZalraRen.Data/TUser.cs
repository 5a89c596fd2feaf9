/*
 * Describes a user: account, password, organization, personal and party-membership details, photo
 * and signature. Db finds its id by the TUserOID name and, because it is a Guid, expects the
 * caller to set it. Db also uses this class to find the assembly whose ZalraRen.Data classes it
 * maps. Db stores each string as a large text column and each byte array as a blob.
 */
using System;

namespace ZalraRen.Data
{
    public class TUser
    {
        public string Account { get; set; }
        public string Address { get; set; }
        public DateTime? CalendarBirth { get; set; }
        /// <summary>
        /// CompanyID, DeptID and PartyBranch_FK are plain Guid columns, not references, so no
        /// related row is loaded with the user. DeptName and PartyBranchName are stored beside them
        /// as text.
        /// </summary>
        public Guid CompanyID { get; set; }
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public Guid DeptID { get; set; }
        public string DeptName { get; set; }
        public string DomainName { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string EduBackground { get; set; }
        public string FinancialNo { get; set; }
        public DateTime? FormalPartyMemberTime { get; set; }
        public string Gender { get; set; }
        public string GraduateSchool { get; set; }
        public string IdentificationNo { get; set; }
        /// <summary>
        /// IDN is a nullable number and not the id; the id is TUserOID.
        /// </summary>
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsReserve { get; set; }
        public bool? IsRPCPartyMem { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsUnionMem { get; set; }
        public bool? IsValid { get; set; }
        public bool? IsYouthCommandos { get; set; }
        public bool? IsYouthLeague { get; set; }
        public DateTime? JoinCompanyTime { get; set; }
        public DateTime? JoinPartyTime { get; set; }
        public DateTime? JoinWorkTime { get; set; }
        public string Major { get; set; }
        public string NativePlace { get; set; }
        public int? OrderNo { get; set; }
        public Guid PartyBranch_FK { get; set; }
        public string PartyBranchName { get; set; }
        public string PartyStage { get; set; }
        public string PartyType { get; set; }
        public string Password { get; set; }
        public string Peoples { get; set; }
        public string PeopleType { get; set; }
        public string Phone { get; set; }
        public byte[] Pic { get; set; }
        public string PoliticalStatus { get; set; }
        public string Post { get; set; }
        public byte[] Signature { get; set; }
        public string Specialism { get; set; }
        public Guid Sys_CreaterId { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string Telephone { get; set; }
        /// <summary>
        /// Both flags are nullable, so a query on them has to handle null separately from false.
        /// </summary>
        public bool? TUser_ActiveFlag { get; set; }
        public bool? TUser_Flag { get; set; }
        public Guid TUserOID { get; set; }
        public string UserCode { get; set; }
        public string UserName { get; set; }
        public string WorkStatus { get; set; }
        public string WorkTitle { get; set; }
        /// <summary>
        /// Property names as text, for queries that name a property by string. Each must stay equal
        /// to the property it names, or such a query no longer refers to it.
        /// </summary>
        public const string PropertyNameCompanyID = "CompanyID";
        public const string PropertyNameIDN = "IDN";
        public const string PropertyNamePartyBranch_FK = "PartyBranch_FK";
        public const string PropertyNamePartyType = "PartyType";
        public const string PropertyNameTUserOID = "TUserOID";
        public const string PropertyNameTUser_ActiveFlag = "TUser_ActiveFlag";
        public const string PropertyNameTUser_Flag = "TUser_Flag";
        public const string PropertyNameUserName = "UserName";
    }
}
