using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OA_AssetApplyDetail
    {
        public string Brand { get; set; }
        public string GoodCode { get; set; }
        public string GoodName { get; set; }
        /// <summary>
        /// GoodNum and InspectedNum are independent nullable ints, and nothing here relates them.
        /// </summary>
        public int? GoodNum { get; set; }
        public string GoodSpecification { get; set; }
        public int? IDN { get; set; }
        public int? InspectedNum { get; set; }
        public bool? IsFlowEnd { get; set; }
        /// <summary>
        /// OA_AssetApply_FK holds the parent OA_AssetApply object, not its key.
        /// </summary>
        public OA_AssetApply OA_AssetApply_FK { get; set; }
        public bool? OA_AssetApplyDetail_ActiveFlag { get; set; }
        public bool? OA_AssetApplyDetail_Flag { get; set; }
        public Guid OA_AssetApplyDetailOID { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
    }
}
