/*
 * An exam paper record keyed by the int PaperId, carrying display settings, timing, scoring and
 * status flags. It links to KExamPaperType and KExamQuesType through object properties.
 * KExamPaperAndQues and KExamTestAnswerItem point back at it.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class KExamPaper
    {
        /// <summary>
        /// AddDate and CreateTime are non-nullable, so a paper built without them holds
        /// default(DateTime) rather than null; the other dates here are nullable.
        /// </summary>
        public DateTime AddDate { get; set; }
        public string AnswerMethord { get; set; }
        public string Author { get; set; }
        public DateTime? AutoSaveTime { get; set; }
        public string CJDID { get; set; }
        public string CoyeFrom { get; set; }
        public DateTime CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string DoTestMethord { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        /// <summary>
        /// ExamScore and PassScore are strings, so comparing a result with the pass mark needs
        /// parsing first.
        /// </summary>
        public string ExamScore { get; set; }
        public int? ExamTimeLimit { get; set; }
        public string FullScreen { get; set; }
        public int? Hits { get; set; }
        public string Inputer { get; set; }
        public string Intro { get; set; }
        /// <summary>
        /// The bool? flags have three states: null is distinct from false, so a test written as ==
        /// true treats null as not set.
        /// </summary>
        public bool? IsChecked { get; set; }
        public bool? IsDelRecord { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsOpenTimeLimit { get; set; }
        public bool? IsRealExam { get; set; }
        public bool? IsRndQuestions { get; set; }
        public bool? IsSaveAnswer { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsTop { get; set; }
        public bool? IsValid { get; set; }
        public bool? IsWhileAnswer { get; set; }
        public string LockF5 { get; set; }
        public string LockRight { get; set; }
        public int? MakeMethord { get; set; }
        public int? OrderNo { get; set; }
        [Key]
        public int PaperId { get; set; }
        public string PaperName { get; set; }
        /// <summary>
        /// Despite its name, PaperTypeId holds the KExamPaperType object, not its int key;
        /// QuesTypeId likewise holds a KExamQuesType, whose key is a Guid.
        /// </summary>
        public KExamPaperType PaperTypeId { get; set; }
        public string PassScore { get; set; }
        public string Popular { get; set; }
        public string ProtectPower { get; set; }
        public string ProvinceId { get; set; }
        public KExamQuesType QuesTypeId { get; set; }
        public string Recommend { get; set; }
        public string RndSize { get; set; }
        public DateTime? ScorePublicDate { get; set; }
        public string ScorePublicType { get; set; }
        public string Teacher { get; set; }
        public int? TestHits { get; set; }
        public DateTime? TimeLimitBegin { get; set; }
        public DateTime? TimeLimitEnd { get; set; }
        public string Title { get; set; }
        public string TitleFontColor { get; set; }
        public int? TotalPeopleNums { get; set; }
        public int? Verify { get; set; }
    }
}
