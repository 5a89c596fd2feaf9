/*
 * Links a table field name to a TDataDictionary through TDataDictionary_Fk, with status flags, an
 * order number and creator columns.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TDicCfg
    {
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string TableFieldName { get; set; }
        public TDataDictionary TDataDictionary_Fk { get; set; }
        public bool? TDicCfg_Flag { get; set; }
        public Guid TDicCfgOID { get; set; }
        /// <summary>
        /// Code_OA_SealSealUsage names no property of this class. PropertyNameTableFieldName holds
        /// the name of TableFieldName.
        /// </summary>
        public const string Code_OA_SealSealUsage = "OA_SealSealUsage";
        public const string PropertyNameTableFieldName = "TableFieldName";
    }
}
