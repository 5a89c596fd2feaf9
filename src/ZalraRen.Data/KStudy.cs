/*
 * A study item with a Guid KStudyOID, holding a name, description, file URL and type, publishing
 * data, scores, counts, and the shared status, flow and audit fields. KStudyPreference refers to
 * it through its Study_FK object property.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class KStudy
    {
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public int? BusiniessType { get; set; }
        public Guid CompanyID { get; set; }
        public int? CV { get; set; }
        public bool? DelFlag { get; set; }
        public string Description { get; set; }
        public DateTime? EditDate { get; set; }
        public string Editorial_Dept { get; set; }
        public Guid EditUserId { get; set; }
        public int? FileType { get; set; }
        public string FileUrl { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        /// <summary>
        /// isPublic is an int? here, not a bool? as in KExamQuestion.
        /// </summary>
        public int? isPublic { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsTop { get; set; }
        public bool? IsValid { get; set; }
        public string KeyWords { get; set; }
        public Guid KStudyOID { get; set; }
        /// <summary>
        /// PositiveNum, NegativeNum, PV and CV are nullable ints, so null is distinct from a count
        /// of zero.
        /// </summary>
        public int? NegativeNum { get; set; }
        public int? OrderNo { get; set; }
        public int? PositiveNum { get; set; }
        public DateTime? Publish_Date { get; set; }
        public string Publish_Dept { get; set; }
        public int? PV { get; set; }
        /// <summary>
        /// Score and RealScore are separate nullable doubles.
        /// </summary>
        public double? RealScore { get; set; }
        public double? Score { get; set; }
        public string Source { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public string StudyName { get; set; }
        public string StudySubName { get; set; }
        public int? StudyType { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        /// <summary>
        /// String names of FileType, StudyName and StudyType for code that refers to properties by
        /// text; each must change along with its property.
        /// </summary>
        public const string PropertyNameFileType = "FileType";
        public const string PropertyNameStudyName = "StudyName";
        public const string PropertyNameStudyType = "StudyType";
    }
}
