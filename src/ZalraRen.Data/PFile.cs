/*
 * Holds metadata for one file record as auto-properties with no logic: name, number, type and
 * source text, keywords, a score pair, and workflow flags. The trailing constants give four
 * property names as strings for name-based lookups.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PFile
    {
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public string BusinessType { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string FileName { get; set; }
        public string FileNo { get; set; }
        public string FileType { get; set; }
        public string FromOrg { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string Keywords { get; set; }
        public int? OrderNo { get; set; }
        public Guid PFileOID { get; set; }
        /// <summary>
        /// double allows fractional scores, and null means unscored rather than zero.
        /// </summary>
        public double? RealScore { get; set; }
        public double? Score { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        /// <summary>
        /// These are plain string literals, not nameof, so renaming BusinessType, FileName,
        /// FileType or IDN leaves them stale.
        /// </summary>
        public const string PropertyNameBusinessType = "BusinessType";
        public const string PropertyNameFileName = "FileName";
        public const string PropertyNameFileType = "FileType";
        public const string PropertyNameIDN = "IDN";
    }
}
