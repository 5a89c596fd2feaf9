/*
 * Holds one innovation studio record as auto-properties: studio name and field, the person in
 * charge with contact and post text, achievements, benefit, prizes, four opinion slots, a score
 * pair, and workflow flags. The members are independent, and nothing here links or validates them.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PInnovationStudio
    {
        public string Achievement { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public string Benefit { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string Education { get; set; }
        public int? IDN { get; set; }
        public string InnovationField { get; set; }
        public string InnovationStudioName { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        /// <summary>
        /// These are four parallel free-text slots, and no rule here assigns a slot to a reviewer,
        /// so callers must use the slots consistently.
        /// </summary>
        public string Opinion1 { get; set; }
        public string Opinion2 { get; set; }
        public string Opinion3 { get; set; }
        public string Opinion4 { get; set; }
        public int? OrderNo { get; set; }
        public string OrgName { get; set; }
        public string PersonInCharge { get; set; }
        public string Phone { get; set; }
        public Guid PInnovationStudioOID { get; set; }
        public string Post { get; set; }
        public string Prize { get; set; }
        /// <summary>
        /// A double score pair, where null means not scored and is separate from a score of zero.
        /// </summary>
        public double? RealScore { get; set; }
        public string Remark { get; set; }
        public double? Score { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Non-nullable, so it always carries a Guid even if never set.
        /// </summary>
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string WorkTitle { get; set; }
    }
}
