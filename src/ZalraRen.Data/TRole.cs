/*
 * Holds a role. It has a name, code, description, level, type and type code, plus company,
 * organisation, parent and post ids. It also carries main-role, flow and enable flags, a TIDN
 * reference and audit columns.
 */
using System;

namespace ZalraRen.Data
{
    public class TRole
    {
        public string ClassLevel { get; set; }
        public Guid CompanyID { get; set; }
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public bool? Enable { get; set; }
        public TIDN IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsFlowFlag { get; set; }
        public bool? IsMainRole { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        /// <summary>
        /// OrganizeID, ParentId and RolePost are plain Guids, not object references, and read
        /// Guid.Empty when unset.
        /// </summary>
        public Guid OrganizeID { get; set; }
        public Guid ParentId { get; set; }
        public string RoleCode { get; set; }
        public string RoleDesc { get; set; }
        public string RoleLevel { get; set; }
        public Guid RolePost { get; set; }
        /// <summary>
        /// RoleType is a string and RoleTypeCode is an int?. They are separate properties and are
        /// set independently.
        /// </summary>
        public string RoleType { get; set; }
        public int? RoleTypeCode { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public bool? TRole_ActiveFlag { get; set; }
        public bool? TRole_Flag { get; set; }
        public string TRoleName { get; set; }
        public Guid TRoleOID { get; set; }
        /// <summary>
        /// The constants hold seven property names of this class as text.
        /// </summary>
        public const string PropertyNameCompanyID = "CompanyID";
        public const string PropertyNameIDN = "IDN";
        public const string PropertyNameRoleType = "RoleType";
        public const string PropertyNameRoleTypeCode = "RoleTypeCode";
        public const string PropertyNameTRoleName = "TRoleName";
        public const string PropertyNameTRole_ActiveFlag = "TRole_ActiveFlag";
        public const string PropertyNameTRole_Flag = "TRole_Flag";
    }
}
