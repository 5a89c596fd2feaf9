/*
 * Holds a number issued for a year and month (Year, Mon, NUMM) with a status. It is linked by the
 * Guid OADOCNOInit_FK rather than by an object reference, and keyed by DOCNOInitResOID.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TDOCNOInitRes
    {
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        [Key]
        public Guid DOCNOInitResOID { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? Mon { get; set; }
        public int? NUMM { get; set; }
        /// <summary>
        /// This is a non-nullable Guid, so an unset link reads as Guid.Empty instead of null.
        /// </summary>
        public Guid OADOCNOInit_FK { get; set; }
        public int? OrderNo { get; set; }
        public string Status { get; set; }
        public int? Year { get; set; }
    }
}
