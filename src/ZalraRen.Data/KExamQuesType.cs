/*
 * A question type record keyed by a Guid, unlike the int keys of the other exam records.
 * KExamPaper and KExamQuestion both hold instances of it through their QuesTypeId properties.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class KExamQuesType
    {
        public DateTime? AddDate { get; set; }
        public string AdminPurview { get; set; }
        public string Child { get; set; }
        public string ClassBasicInfo { get; set; }
        public string ClassDefineContent { get; set; }
        public string ClassDir { get; set; }
        public string ClassEName { get; set; }
        public string ClassesName { get; set; }
        /// <summary>
        /// CreateDate is non-nullable and so defaults to default(DateTime), while AddDate and
        /// EditDate may be null.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string Depth { get; set; }
        public DateTime? EditDate { get; set; }
        public bool? Enable { get; set; }
        public string InputerName { get; set; }
        /// <summary>
        /// intro and isShowInTop begin with lower case, so code that names these properties by
        /// string must match that case.
        /// </summary>
        public string intro { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public string isShowInTop { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string NextId { get; set; }
        public int? OrderNo { get; set; }
        /// <summary>
        /// ParentId is a non-nullable Guid, not an object reference, and ParentIdPath is a separate
        /// string.
        /// </summary>
        public Guid ParentId { get; set; }
        public string ParentIdPath { get; set; }
        public string PrevId { get; set; }
        [Key]
        public Guid QuesTypeId { get; set; }
        public string QuesTypeName { get; set; }
        public string Root { get; set; }
        public string TotalNum { get; set; }
    }
}
