/*
 * Holds one fee record for a payer, given as PayUserID plus PayUserName, within an organization.
 * It stores the amount due and the amount paid, the payment time, type and terminal, a Qrcode
 * string, an IsOverDue flag, and a validity window set by ValidStartTime and ValidFinishTime,
 * which the class does not order.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PFee
    {
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsOverDue { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        /// <summary>
        /// NeedToPay and RealToPay are int?, so amounts hold whole units only, and RealToPay -
        /// NeedToPay is null whenever either value is unset.
        /// </summary>
        public int? NeedToPay { get; set; }
        public int? OrderNo { get; set; }
        public Guid OrgID { get; set; }
        public string OrgName { get; set; }
        public DateTime? PayedTime { get; set; }
        public string PayTerminal { get; set; }
        public string PayType { get; set; }
        public Guid PayUserID { get; set; }
        public string PayUserName { get; set; }
        public Guid PFeeOID { get; set; }
        public string Qrcode { get; set; }
        public int? RealToPay { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public DateTime? ValidFinishTime { get; set; }
        public DateTime? ValidStartTime { get; set; }
    }
}
