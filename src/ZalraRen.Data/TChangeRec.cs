/*
 * Holds one record that names a table, a field, its data type and a row key, with the recorded
 * data as text and the usual audit and status columns. It has no behaviour of its own.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TChangeRec
    {
        public DateTime? CreateTime { get; set; }
        /// <summary>
        /// Guid fields are not nullable, so an unset creator or editor reads as Guid.Empty. The
        /// bool? flags start as null rather than false.
        /// </summary>
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string FieldDataTypeRec { get; set; }
        public string FieldNameRec { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        /// <summary>
        /// KeyValueRec is a Guid, so the row it points at is identified by a Guid value.
        /// </summary>
        public Guid KeyValueRec { get; set; }
        public string RecData { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string TableNameRec { get; set; }
        public bool? TChangeRec_Flag { get; set; }
        public Guid TChangeRecOID { get; set; }
    }
}
