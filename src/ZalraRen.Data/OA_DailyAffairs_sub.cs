using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OA_DailyAffairs_sub
    {
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        /// <summary>
        /// The parent class has no collection of these rows, so finding a parent's replies means
        /// searching on this reference.
        /// </summary>
        public OA_DailyAffairs OA_DailyAffairs_FK { get; set; }
        public bool? OA_DailyAffairs_sub_ActiveFlag { get; set; }
        public bool? OA_DailyAffairs_sub_Flag { get; set; }
        public Guid OA_DailyAffairs_subOID { get; set; }
        /// <summary>
        /// OrderNo is nullable, so a row may carry no position among its siblings.
        /// </summary>
        public int? OrderNo { get; set; }
        public string Reply { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string Title { get; set; }
    }
}
