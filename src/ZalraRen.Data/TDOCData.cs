/*
 * Holds one stored file row: its name, type, description and body, a business key, an order number
 * and two sets of audit columns, keyed by DOCDataOID.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TDOCData
    {
        public string BuisnessKey { get; set; }
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        /// <summary>
        /// [Key] marks DOCDataOID as the primary key for anything that reads DataAnnotations, such
        /// as Entity Framework.
        /// </summary>
        [Key]
        public Guid DOCDataOID { get; set; }
        public string DOCDesc { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        /// <summary>
        /// FileBody is a string, not a byte array, so binary content has to be encoded as text
        /// before it is stored here.
        /// </summary>
        public string FileBody { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        /// <summary>
        /// The SYS_ columns sit beside CreateTime and EditDate and their user ids. The SYS_ creator
        /// and updater are strings, while CreateUserId and EditUserId are Guids.
        /// </summary>
        public DateTime? SYS_Created { get; set; }
        public string SYS_CreatedBy { get; set; }
        public string SYS_DIVISION { get; set; }
        public DateTime? SYS_LAST_UPD { get; set; }
        public string SYS_LAST_UPD_BY { get; set; }
        public string SYS_ORG { get; set; }
        public string SYS_POSTN { get; set; }
        public string SYS_REPLACEMENT { get; set; }
    }
}
