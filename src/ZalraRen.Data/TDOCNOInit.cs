/*
 * Holds a numbering rule made of a prefix, a middle part, a suffix, a length, a minimum and a
 * maximum, a running CurrentNum and a sharing department, keyed by DOCNOInitOID.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TDOCNOInit
    {
        public string ADFileType { get; set; }
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        /// <summary>
        /// CurrentNum is an int?, so a new rule starts at null, not 0, until a value is written.
        /// </summary>
        public int? CurrentNum { get; set; }
        public bool? DelFlag { get; set; }
        [Key]
        public Guid DOCNOInitOID { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        /// <summary>
        /// Length, MaxNum, MinNum and NoRound are strings, so any numeric comparison with
        /// CurrentNum needs a parse first.
        /// </summary>
        public string Length { get; set; }
        public string MaxNum { get; set; }
        public string Middle { get; set; }
        public string MinNum { get; set; }
        public string NoRound { get; set; }
        public int? OrderNo { get; set; }
        public string Prefix { get; set; }
        public string ShareDept { get; set; }
        public string ShareDeptID { get; set; }
        public string Suffix { get; set; }
        public string SYS_ORG { get; set; }
        public string Title { get; set; }
    }
}
