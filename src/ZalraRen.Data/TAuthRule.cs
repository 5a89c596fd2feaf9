/*
 * Holds one authorisation rule: a name, a condition string, edit content, ordering, flags, and
 * creation and edit audit data. The condition is kept as text, and the class neither parses nor
 * checks it.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TAuthRule
    {
        public string AuthRuleName { get; set; }
        /// <summary>
        /// Condition is free text; the class gives it no syntax.
        /// </summary>
        public string Condition { get; set; }
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public bool? TAuthRule_Flag { get; set; }
        public Guid TAuthRuleOID { get; set; }
    }
}
