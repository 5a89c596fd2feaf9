/*
 * A question class keyed by the int QuesClassId; KExamQuestion.QuesClassId holds an instance of
 * it.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class KExamQuesClass
    {
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public bool? Enable { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        /// <summary>
        /// ParentId is a bare int?, not an object reference.
        /// </summary>
        public int? ParentId { get; set; }
        public string QuesClassCode { get; set; }
        [Key]
        public int QuesClassId { get; set; }
        public string QuesClassName { get; set; }
        /// <summary>
        /// Text name of QuesClassName for lookups by property name; keep it in step if the property
        /// is renamed.
        /// </summary>
        public const string PropertyNameQuesClassName = "QuesClassName";
    }
}
