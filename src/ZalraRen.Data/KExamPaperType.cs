/*
 * A paper category keyed by the int PaperTypeId; KExamPaper.PaperTypeId holds an instance of it.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class KExamPaperType
    {
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public bool? Enable { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsDefault { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string OrderId { get; set; }
        public int? OrderNo { get; set; }
        [Key]
        public int PaperTypeId { get; set; }
        public string PaperTypeName { get; set; }
        /// <summary>
        /// ParentId is a plain int?, not an object reference like KExamPaper.PaperTypeId.
        /// </summary>
        public int? ParentId { get; set; }
        public string TotalNum { get; set; }
        public string TypeName { get; set; }
        /// <summary>
        /// Names PaperTypeName as text for code that refers to properties by string; it must change
        /// whenever the property is renamed.
        /// </summary>
        public const string PropertyNamePaperTypeName = "PaperTypeName";
    }
}
