/*
 * A test card record keyed by the int TestCardID, with user, department, timing, answer, marking
 * and warning fields. KExamTestAnswerItem.TestCardID holds an instance of it.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class KExamTestCard
    {
        public DateTime? AddDate { get; set; }
        public string CardNum { get; set; }
        public DateTime CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public Guid DeptId { get; set; }
        public string DeptName { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public DateTime? ExamTime { get; set; }
        public DateTime? FirstInTime { get; set; }
        public string HasUsedTime { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public int? IsMarked { get; set; }
        public string isRealTest { get; set; }
        public bool? IsSubmit { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public bool? IsWarned { get; set; }
        public string Locked { get; set; }
        public DateTime? MarkDate { get; set; }
        public string MarkMessage { get; set; }
        public string MarkTeacher { get; set; }
        public int? OrderNo { get; set; }
        /// <summary>
        /// PaperId is a bare int? that matches KExamPaper's int key, not a KExamPaper object as in
        /// KExamTestAnswerItem.
        /// </summary>
        public int? PaperId { get; set; }
        public string QuestionSerialNum { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// Score is a nullable double, while SubjectiveScore is a string that needs parsing before
        /// it can be combined with Score.
        /// </summary>
        public double? Score { get; set; }
        public string SessionRnd { get; set; }
        public string SubjectiveScore { get; set; }
        public string SubmitAnswer { get; set; }
        [Key]
        public int TestCardID { get; set; }
        public string TestCardName { get; set; }
        public string TestTitle { get; set; }
        public string TotalQuestionNums { get; set; }
        /// <summary>
        /// TotalQuestionNums, UnFinishNums, HasUsedTime and WarnTimes are strings, so the counts
        /// and times held here must be parsed before arithmetic.
        /// </summary>
        public string UnFinishNums { get; set; }
        /// <summary>
        /// UserId and DeptId are non-nullable Guids, while KExamTestAnswerItem reaches its user
        /// through a TUser object.
        /// </summary>
        public Guid UserId { get; set; }
        public string UserIp { get; set; }
        public string UserName { get; set; }
        public string WarnTimes { get; set; }
    }
}
