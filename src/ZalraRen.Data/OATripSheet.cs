using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OATripSheet
    {
        public string backup1 { get; set; }
        public string backup2 { get; set; }
        public string backup3 { get; set; }
        public Guid DeptID { get; set; }
        public string DeptName { get; set; }
        public int? IDN { get; set; }
        public bool? IsFlowEnd { get; set; }
        public Guid OABillSheet_FK { get; set; }
        public Guid OABusiTripApply_FK { get; set; }
        /// <summary>
        /// This property is spelled ActiverFlag, not ActiveFlag, so code that reads it by name must
        /// use this exact text.
        /// </summary>
        public bool? OATripSheet_ActiverFlag { get; set; }
        public bool? OATripSheet_Flag { get; set; }
        public Guid OATripSheetOID { get; set; }
        public string OperatorPerson { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public string StayOver { get; set; }
        public bool? StayOverFlag { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public DateTime? Sys_EditDate { get; set; }
        public Guid Sys_EditUserId { get; set; }
        /// <summary>
        /// TolMount is stored as given; no code in this class adds up the sub-rows.
        /// </summary>
        public decimal? TolMount { get; set; }
        public string TrafficOver { get; set; }
        public bool? TrafficOverFlag { get; set; }
    }
}
