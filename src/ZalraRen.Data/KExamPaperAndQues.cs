/*
 * A row that ties one KExamPaper, through the PaperId object property, to the questions named in
 * the QuesIds string, along with their type, PerScore, Nums and ordering fields.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class KExamPaperAndQues
    {
        public DateTime CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public string Intro { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? Nums { get; set; }
        public string OrderId { get; set; }
        public int? OrderNo { get; set; }
        [Key]
        public int PaperAndQuesId { get; set; }
        public string PaperAndQuesName { get; set; }
        public KExamPaper PaperId { get; set; }
        /// <summary>
        /// PerScore is a nullable float, while KExamQuestion.QuestionScore is a non-nullable float.
        /// </summary>
        public float? PerScore { get; set; }
        public string QuesIds { get; set; }
        public string QuesType { get; set; }
        public string Title { get; set; }
    }
}
