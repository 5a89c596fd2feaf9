using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OA_AssetAppChkMap
    {
        public int? IDN { get; set; }
        /// <summary>
        /// Both this class and OA_AssetApplyDetail carry an InspectedNum, and nothing here keeps
        /// them equal.
        /// </summary>
        public int? InspectedNum { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsInspected { get; set; }
        public bool? OA_AssetAppChkMap_ActiveFlag { get; set; }
        public bool? OA_AssetAppChkMap_Flag { get; set; }
        public Guid OA_AssetAppChkMapOID { get; set; }
        public OA_AssetApplyDetail OA_AssetApplyDetail_FK { get; set; }
        public OA_AssetCheck OA_AssetCheck_FK { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
    }
}
