/*
 * Holds an organisation node with a name, code, level, type and company id, parent and root ids,
 * an enable flag and a TIDN reference, plus audit and status columns.
 */
using System;

namespace ZalraRen.Data
{
    public class TOrganize
    {
        public Guid CompanyID { get; set; }
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public bool? Enable { get; set; }
        /// <summary>
        /// IDN is a TIDN object, whose own key is the int TIDNOID.
        /// </summary>
        public TIDN IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public string OrganizeCode { get; set; }
        public string OrganizeLevel { get; set; }
        public string OrganizeType { get; set; }
        public string OrgName { get; set; }
        /// <summary>
        /// ParentId and RootOrgOID are non-nullable Guids, so a top node with no parent set reads
        /// Guid.Empty.
        /// </summary>
        public Guid ParentId { get; set; }
        public Guid RootOrgOID { get; set; }
        public bool? TOrganize_ActiveFlag { get; set; }
        public bool? TOrganize_Flag { get; set; }
        public Guid TOrganizeOID { get; set; }
        /// <summary>
        /// The eight constants hold property names as text, each equal to the property it is named
        /// after, so names can be passed as strings.
        /// </summary>
        public const string PropertyNameCompanyID = "CompanyID";
        public const string PropertyNameIDN = "IDN";
        public const string PropertyNameOrgName = "OrgName";
        public const string PropertyNameOrganizeCode = "OrganizeCode";
        public const string PropertyNameOrganizeLevel = "OrganizeLevel";
        public const string PropertyNameOrganizeType = "OrganizeType";
        public const string PropertyNameParentId = "ParentId";
        public const string PropertyNameTOrganizeOID = "TOrganizeOID";
    }
}
