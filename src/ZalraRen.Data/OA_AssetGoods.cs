using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OA_AssetGoods
    {
        public string AssetType { get; set; }
        /// <summary>
        /// GoodDescption and GoodDetails are both free text with no length limit set here.
        /// </summary>
        public string GoodDescption { get; set; }
        public string GoodDetails { get; set; }
        public string GoodName { get; set; }
        public int? IDN { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? OA_AssetGoods_ActiveFlag { get; set; }
        public bool? OA_AssetGoods_Flag { get; set; }
        public Guid OA_AssetGoodsOID { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public const string PropertyNameAssetType = "AssetType";
        public const string PropertyNameGoodName = "GoodName";
    }
}
