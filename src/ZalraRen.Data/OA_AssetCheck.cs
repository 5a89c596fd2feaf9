using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OA_AssetCheck
    {
        public string AssetType { get; set; }
        public string AttachedDoc { get; set; }
        /// <summary>
        /// The checking organisation and user are each kept as a Guid plus a name, so changing one
        /// without the other leaves them out of step.
        /// </summary>
        public Guid CheckOrg_FK { get; set; }
        public string CheckOrgName { get; set; }
        public string CheckTheme { get; set; }
        public Guid CheckUser_FK { get; set; }
        public string CheckUserName { get; set; }
        public string Conclusion { get; set; }
        public int? IDN { get; set; }
        public string InstallAndDebug { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsInspected { get; set; }
        public string Manufacturer { get; set; }
        public string ManufacturingNo { get; set; }
        public bool? OA_AssetCheck_ActiveFlag { get; set; }
        public bool? OA_AssetCheck_Flag { get; set; }
        public Guid OA_AssetCheckOID { get; set; }
        public DateTime? PurchaseDate { get; set; }
        /// <summary>
        /// Quantity, SinglePrice and TotalPrice are three separate nullable values, and the class
        /// computes none of them from the others.
        /// </summary>
        public int? Quantity { get; set; }
        public decimal? SinglePrice { get; set; }
        public string Specification { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string TechnicalParam { get; set; }
        public decimal? TotalPrice { get; set; }
        /// <summary>
        /// Constant values must match their property names exactly, and consumers get a copy at
        /// build time.
        /// </summary>
        public const string PropertyNameAssetType = "AssetType";
        public const string PropertyNameCheckTheme = "CheckTheme";
        public const string PropertyNameCheckUser_FK = "CheckUser_FK";
        public const string PropertyNameStartFlowFlag = "StartFlowFlag";
    }
}
