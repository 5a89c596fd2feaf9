/*
 * A question record keyed by the int QuestionId, with content, answer, analysis, media and scoring
 * fields. It refers to its KExamQuesClass and KExamQuesType through object properties, and
 * KExamTestAnswerItem points at it.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class KExamQuestion
    {
        public string Answer { get; set; }
        public DateTime CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public int? Difficulty { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public string ExamPaperClassId { get; set; }
        public string Inputer { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsMedia { get; set; }
        /// <summary>
        /// isPublic here is a bool?, while KStudy.isPublic is an int?.
        /// </summary>
        public bool? isPublic { get; set; }
        public bool? IsRnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string MediaTxt { get; set; }
        public string MediaUrl { get; set; }
        public int? OptionNum { get; set; }
        public int? OrderId { get; set; }
        public int? OrderNo { get; set; }
        /// <summary>
        /// ParentId is a string, not a reference or a number.
        /// </summary>
        public string ParentId { get; set; }
        public string PassPeopleNums { get; set; }
        public KExamQuesClass QuesClassId { get; set; }
        public string QuestionAnalysis { get; set; }
        public string QuestionContent { get; set; }
        [Key]
        public int QuestionId { get; set; }
        public string QuestionName { get; set; }
        /// <summary>
        /// QuestionScore is a non-nullable float, so an unset question scores 0 rather than null.
        /// </summary>
        public float QuestionScore { get; set; }
        public string QuestionType { get; set; }
        public KExamQuesType QuesTypeId { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// TotalPeopleNums and PassPeopleNums are strings and need parsing before any arithmetic.
        /// </summary>
        public string TotalPeopleNums { get; set; }
    }
}
