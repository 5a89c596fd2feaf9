/*
 * Holds one honor or award record as auto-properties: award date and unit, names, classification
 * text, an optional owner reference, a score pair, and workflow flags. Nothing here is computed or
 * checked.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PHonor
    {
        public DateTime? AwardDate { get; set; }
        public string AwardUnit { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string HonorClass { get; set; }
        public string HonorFileName { get; set; }
        public string HonorName { get; set; }
        public string HonorType { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public string Owner { get; set; }
        /// <summary>
        /// Unlike most Guid fields in these classes, this one is nullable, so a record can exist
        /// with no owner reference and null is the unset state.
        /// </summary>
        public Guid? OwnerID { get; set; }
        public Guid PHonorOID { get; set; }
        public double? RealScore { get; set; }
        public double? Score { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Nullable here, whereas several sibling classes declare Sys_Creater as a non-nullable
        /// Guid.
        /// </summary>
        public Guid? Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        /// <summary>
        /// Must match the OwnerID property name exactly, because it is a plain literal.
        /// </summary>
        public const string PropertyNameOwnerID = "OwnerID";
    }
}
