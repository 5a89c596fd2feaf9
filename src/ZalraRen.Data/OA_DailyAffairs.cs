using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OA_DailyAffairs
    {
        public string AffireType { get; set; }
        public bool? DelFlag { get; set; }
        public string Description { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        /// <summary>
        /// The executors are held twice as text, with ids in ExcutePerIDs and names in ExcutePers.
        /// The class neither splits these lists nor keeps them aligned.
        /// </summary>
        public string ExcutePerIDs { get; set; }
        public string ExcutePers { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public bool? OA_DailyAffairs_ActiveFlag { get; set; }
        public bool? OA_DailyAffairs_Flag { get; set; }
        public Guid OA_DailyAffairsOID { get; set; }
        public int? OrderNo { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string Title { get; set; }
        public const string PropertyNameAffireType = "AffireType";
        public const string PropertyNameStartFlowFlag = "StartFlowFlag";
        public const string PropertyNameSys_Creater = "Sys_Creater";
        public const string PropertyNameTitle = "Title";
    }
}
