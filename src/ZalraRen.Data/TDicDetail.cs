/*
 * Holds one value of a TDic, linked back through TDic_Fk: a text DicDetailText, a stored
 * DicDetailValue, a description, an IsRef flag and an order.
 */
using System;

namespace ZalraRen.Data
{
    public class TDicDetail
    {
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Text and value are separate strings, so one can change without changing the other.
        /// </summary>
        public string DicDetailText { get; set; }
        public string DicDetailValue { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsRef { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public TDic TDic_Fk { get; set; }
        public bool? TDicDetail_ActiveFlag { get; set; }
        public bool? TDicDetail_Flag { get; set; }
        public Guid TDicDetailOID { get; set; }
    }
}
