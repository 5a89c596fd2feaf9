/*
 * Maps an entity type, held as a string, together with a role type and a speciality, to a process
 * definition code and name. It is keyed by EntityTypeProcessDefID.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TEntityTypeProcessDef
    {
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        /// <summary>
        /// EntityType is text, not a TEntityType reference, so this class does not bind it to a
        /// row.
        /// </summary>
        public string EntityType { get; set; }
        [Key]
        public Guid EntityTypeProcessDefID { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public string ProcessDefCode { get; set; }
        public string ProcessDefName { get; set; }
        public string RoleType { get; set; }
        public string Speciality { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public bool? TEntityTypeProcessDef_Flag { get; set; }
    }
}
