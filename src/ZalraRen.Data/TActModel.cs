/*
 * Describes one action entry: class, ID, name, method string, object type and memo, with usage,
 * validity and flag fields, ordering, and two sets of creation data plus edit data.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TActModel
    {
        public string ActionClass { get; set; }
        public string ActionId { get; set; }
        public string ActionName { get; set; }
        public string ActMethod { get; set; }
        /// <summary>
        /// CreateTime and CreateUserId sit alongside Sys_CreateTime and Sys_Creater; the class does
        /// not keep the two pairs in step.
        /// </summary>
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsUsed { get; set; }
        public bool? IsValid { get; set; }
        public string Memo { get; set; }
        public string ObjectType { get; set; }
        public int? OrderNo { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        /// <summary>
        /// TActModel_ActiveFlag and TActModel_Flag are independent nullable bools; nothing relates
        /// them to IsValid or DelFlag.
        /// </summary>
        public bool? TActModel_ActiveFlag { get; set; }
        public bool? TActModel_Flag { get; set; }
        public Guid TActModelOID { get; set; }
    }
}
