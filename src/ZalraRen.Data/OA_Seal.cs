using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OA_Seal
    {
        /// <summary>
        /// Creation is recorded twice, as CreateTime and CreateUserId and as Sys_CreateTime and
        /// Sys_Creater, and the class does not keep the two pairs equal.
        /// </summary>
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public bool? OA_Seal_ActiveFlag { get; set; }
        public bool? OA_Seal_Flag { get; set; }
        public Guid OA_SealOID { get; set; }
        public int? OrderNo { get; set; }
        public string SealApplyReason { get; set; }
        public string SealOrgName { get; set; }
        /// <summary>
        /// The organisation id is a string while SealUserOID below is a Guid, so filters on the two
        /// need different comparisons.
        /// </summary>
        public string SealOrgOID { get; set; }
        public string SealUsage { get; set; }
        public string SealUserName { get; set; }
        public Guid SealUserOID { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string Year { get; set; }
        /// <summary>
        /// Each constant's text equals its property name. Changing one without the other breaks
        /// string-based lookups, and const values are baked into callers at build time.
        /// </summary>
        public const string PropertyNameSealApplyReason = "SealApplyReason";
        public const string PropertyNameSealOrgOID = "SealOrgOID";
        public const string PropertyNameSealUsage = "SealUsage";
        public const string PropertyNameSealUserOID = "SealUserOID";
        public const string PropertyNameStartFlowFlag = "StartFlowFlag";
    }
}
