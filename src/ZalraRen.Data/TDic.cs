/*
 * Holds a dictionary type with a name, an English name, a description and an order, attached to a
 * TCategory through TCategory_Fk, plus audit and status columns.
 */
using System;

namespace ZalraRen.Data
{
    public class TDic
    {
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string DicEnglishName { get; set; }
        public string DicName { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        /// <summary>
        /// IDN is a string here, while TOrganize and TRole hold IDN as a TIDN object.
        /// </summary>
        public string IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public TCategory TCategory_Fk { get; set; }
        public bool? TDic_ActiveFlag { get; set; }
        public bool? TDic_Flag { get; set; }
        public string TDicDesc { get; set; }
        /// <summary>
        /// TDicOID carries no [Key] attribute in this class.
        /// </summary>
        public Guid TDicOID { get; set; }
    }
}
