/*
 * Holds a supervision entry as plain settable properties: title, result, responsible party,
 * department, supervising unit, type, scores and the shared bookkeeping flags. It has no logic.
 * Unlike most records here, it declares no property-name constants.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PSupervision
    {
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public Guid CompanyID { get; set; }
        public bool? DelFlag { get; set; }
        /// <summary>
        /// DeptID is a string while CompanyID and EntityType are Guids, so department identifiers
        /// are not limited to Guid format.
        /// </summary>
        public string DeptID { get; set; }
        public string DeptName { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public Guid EntityType { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsPublic { get; set; }
        public bool? IsReport { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public Guid PSupervisionOID { get; set; }
        public string QRcode { get; set; }
        /// <summary>
        /// RealScore and Score are int? here, whereas PRules, PSudyNote and PTask use double?, so
        /// fractional scores cannot be stored in this record.
        /// </summary>
        public int? RealScore { get; set; }
        public string Responsible { get; set; }
        public string Result { get; set; }
        public int? Score { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// SupervisionType is an int? with no enum or range in this class; any int or null is
        /// accepted.
        /// </summary>
        public int? SupervisionType { get; set; }
        public string SupervisionUnit { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string Title { get; set; }
    }
}
