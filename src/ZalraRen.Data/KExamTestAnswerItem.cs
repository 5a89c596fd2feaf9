/*
 * One submitted answer, keyed by the int TestAnswerItemId, that ties together a KExamPaper, a
 * KExamQuestion, a KExamTestCard and a TUser through object properties.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class KExamTestAnswerItem
    {
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        /// <summary>
        /// GetScore and IsRight are nullable, so null is distinct from a zero score and from false.
        /// </summary>
        public float? GetScore { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsRight { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public KExamPaper PaperId { get; set; }
        public KExamQuestion QuestionId { get; set; }
        public string SubmitAnswer { get; set; }
        [Key]
        public int TestAnswerItemId { get; set; }
        public string TestAnswerItemName { get; set; }
        public KExamTestCard TestCardID { get; set; }
        public TUser UserId { get; set; }
        /// <summary>
        /// UserName is kept as its own string beside the UserId reference.
        /// </summary>
        public string UserName { get; set; }
    }
}
