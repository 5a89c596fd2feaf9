/*
 * Holds a group with a name, unit, unit type, target table name and link field, plus audit and
 * status columns.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TGroup
    {
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string GroupName { get; set; }
        public string GroupUnit { get; set; }
        /// <summary>
        /// IDN is a string here, not a TIDN object.
        /// </summary>
        public string IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        /// <summary>
        /// LinkField_Fk and TargetTableName are plain strings, and the class holds no reference to
        /// the row they describe.
        /// </summary>
        public string LinkField_Fk { get; set; }
        public int? OrderNo { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string TargetTableName { get; set; }
        public bool? TGroup_ActiveFlag { get; set; }
        public bool? TGroup_Flag { get; set; }
        public Guid TGroupOID { get; set; }
        public string UnitType { get; set; }
    }
}
