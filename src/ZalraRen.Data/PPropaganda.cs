/*
 * Holds one publicity submission as auto-properties: title, publication, and author with Guid,
 * plus department and company Guids, a submit time, separate inner and outer publication flags, a
 * score pair, and workflow flags. Four constants give property names as strings.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PPropaganda
    {
        public string Author { get; set; }
        public Guid AuthorID { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public Guid CompanyID { get; set; }
        public bool? DelFlag { get; set; }
        public Guid DeptID { get; set; }
        public string DeptName { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        /// <summary>
        /// Two independent nullable flags, so inner and outer publication are set separately and
        /// null differs from false.
        /// </summary>
        public bool? IsInnerPublic { get; set; }
        public bool? IsOutterPublic { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public Guid PPropagandaOID { get; set; }
        public string Publication { get; set; }
        /// <summary>
        /// A double score pair, where null means not scored rather than zero.
        /// </summary>
        public double? RealScore { get; set; }
        public double? Score { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public DateTime? SubmitTime { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Literal names, so renaming CompanyID, DeptID, SubmitTime or Title means updating these.
        /// </summary>
        public const string PropertyNameCompanyID = "CompanyID";
        public const string PropertyNameDeptID = "DeptID";
        public const string PropertyNameSubmitTime = "SubmitTime";
        public const string PropertyNameTitle = "Title";
    }
}
