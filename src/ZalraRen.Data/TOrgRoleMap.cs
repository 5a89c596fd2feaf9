/*
 * Links a TOrganize to a TRole through two object references, with an IsMainRole flag, an order
 * number and audit and status columns.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TOrgRoleMap
    {
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsMainRole { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public TOrganize TOrganize_Fk { get; set; }
        public bool? TOrgRoleMap_Flag { get; set; }
        /// <summary>
        /// [Key] makes TOrgRoleMappOID the primary key.
        /// </summary>
        [Key]
        public Guid TOrgRoleMappOID { get; set; }
        public TRole TRole_Fk { get; set; }
        /// <summary>
        /// Holds the text "TOrganize_Fk", the name of the organisation reference.
        /// </summary>
        public const string PropertyNameTOrganize_Fk = "TOrganize_Fk";
    }
}
