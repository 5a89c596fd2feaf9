/*
 * A mutable record made only of auto-properties, with no logic. It holds two decimal amounts,
 * free-text fields, nullable workflow and validity flags, and Guid identifiers, and callers set
 * and read them directly. Nothing is validated or derived, so any rule linking fields is left to
 * the code that fills them.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PFeeUsage
    {
        /// <summary>
        /// decimal keeps money amounts exact in base ten, and null means no amount was entered,
        /// which is distinct from zero.
        /// </summary>
        public decimal? ApplyMoney { get; set; }
        public decimal? ApproveMoney { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        /// <summary>
        /// This is a non-nullable Guid, so it always holds a value even when never assigned.
        /// </summary>
        public Guid EditUserId { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string MeetingName { get; set; }
        public int? OrderNo { get; set; }
        public Guid OrgID { get; set; }
        public string OrgName { get; set; }
        public Guid PFeeUsageOID { get; set; }
        public Guid PMeeting_FK { get; set; }
        public string Reason { get; set; }
        public string Remarks { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string Title { get; set; }
        public string UsagePlan { get; set; }
    }
}
