/*
 * Holds a rules entry as plain settable properties: name, content, type, releasing unit and date,
 * branch and company, a pair of scores and the shared bookkeeping flags. It has no logic. Three
 * string constants give the names of the properties CompanyID, RulesName and RulesType.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PRules
    {
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public Guid BranchID { get; set; }
        public string BranchName { get; set; }
        public Guid CompanyID { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public Guid PRulesOID { get; set; }
        /// <summary>
        /// Score and RealScore are double? and both start as null; arithmetic on a null stays null,
        /// so Score - RealScore is null if either one is unset.
        /// </summary>
        public double? RealScore { get; set; }
        public DateTime? ReleaseDate { get; set; }
        public string ReleaseUnit { get; set; }
        public string RulesContent { get; set; }
        public string RulesName { get; set; }
        /// <summary>
        /// RulesType is a nullable int with no enum or range in this class, so any int value or
        /// null is accepted.
        /// </summary>
        public int? RulesType { get; set; }
        public double? Score { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        /// <summary>
        /// Each constant must match its property's name exactly; a rename of the property does not
        /// update the string.
        /// </summary>
        public const string PropertyNameCompanyID = "CompanyID";
        public const string PropertyNameRulesName = "RulesName";
        public const string PropertyNameRulesType = "RulesType";
    }
}
