/*
 * Holds one assessment item: base and quality text, a Socre value, a LeastNum count, a LimitDate
 * and a temp-item score type, linked to its PAssessment object through Assessment_Fk. It also
 * carries ParentId and OldItemId as plain Guids that refer to other records only by key.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PAssessmentItem
    {
        public PAssessment Assessment_Fk { get; set; }
        [Key]
        public Guid AssessmentItemOid { get; set; }
        public string BaseContent { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public bool? Enabel { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        /// <summary>
        /// IsTempItem is a separate field from the shared IsTemp flag. TempItemScoreType is an int?
        /// whose allowed values this class does not define.
        /// </summary>
        public bool? IsTempItem { get; set; }
        public bool? IsValid { get; set; }
        public int? LeastNum { get; set; }
        public DateTime? LimitDate { get; set; }
        public Guid OldItemId { get; set; }
        public int? OrderNo { get; set; }
        public Guid ParentId { get; set; }
        public string QualityContent { get; set; }
        public double? Socre { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public int? TempItemScoreType { get; set; }
        public string Title { get; set; }
        public const string PropertyNameParentId = "ParentId";
        public const string PropertyNameTitle = "Title";
    }
}
