/*
 * Holds an assessment group: only a Name plus the shared flag and audit columns, with
 * AssessGroupOid marked as the key through [Key].
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PAssessGroup
    {
        [Key]
        public Guid AssessGroupOid { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        /// <summary>
        /// EditUserId and Sys_Creater are Guid? here, whereas most of these classes use plain Guid,
        /// so values copied between them need a null check or GetValueOrDefault.
        /// </summary>
        public Guid? EditUserId { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string Name { get; set; }
        public int? OrderNo { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid? Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
    }
}
