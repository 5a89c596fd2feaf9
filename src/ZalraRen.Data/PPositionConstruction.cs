/*
 * Holds one position construction entry as auto-properties: title, content, a news time, an
 * integer type, company and organisation Guids, visibility and pinning flags, view and vote
 * counters, a score pair, and workflow flags. It is the only class here whose identifier carries
 * the data-annotations Key attribute. Four constants give property names as strings.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PPositionConstruction
    {
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public int? BadHit { get; set; }
        public bool? CanComment { get; set; }
        public Guid CompanyID { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public int? GoodHit { get; set; }
        /// <summary>
        /// Declared as int, so fractional rates cannot be stored without rounding.
        /// </summary>
        public int? HitRate { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsPublic { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsTop { get; set; }
        public bool? IsValid { get; set; }
        public DateTime? NewsTime { get; set; }
        public int? OrderNo { get; set; }
        /// <summary>
        /// Spelled OrgId here rather than OrgID as in sibling classes, so name-based code must use
        /// this exact casing, which PropertyNameOrgId matches.
        /// </summary>
        public Guid OrgId { get; set; }
        public string OrgName { get; set; }
        public string PositionConstructionContent { get; set; }
        /// <summary>
        /// Key marks PositionConstructionOID as the property that uniquely identifies each
        /// instance, for any code that reads data annotations.
        /// </summary>
        [Key]
        public Guid PositionConstructionOID { get; set; }
        public int? PV { get; set; }
        public double? RealScore { get; set; }
        public double? Score { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// A nullable integer code whose values are not defined here.
        /// </summary>
        public int? Type { get; set; }
        public const string PropertyNameCompanyID = "CompanyID";
        public const string PropertyNameOrgId = "OrgId";
        /// <summary>
        /// Literal names, so each must change together with its property.
        /// </summary>
        public const string PropertyNamePositionConstructionOID = "PositionConstructionOID";
        public const string PropertyNameTitle = "Title";
    }
}
