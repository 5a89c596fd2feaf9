/*
 * Links a user to a role, with IsMainRole marking the main one, and carries the shared audit and
 * state flags.
 */
using System;

namespace ZalraRen.Data
{
    public class TRoleUserMap
    {
        public DateTime? CreateTime { get; set; }
        public Guid? CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid? EditUserId { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsMainRole { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public TRole TRole_Fk { get; set; }
        public bool? TRoleUserMap_Flag { get; set; }
        /// <summary>
        /// There is no [Key] here, so Db.IdOf picks this property by its class-plus-OID name; as a
        /// Guid id it must be set before saving.
        /// </summary>
        public Guid TRoleUserMapOID { get; set; }
        public TUser TUser_Fk { get; set; }
        /// <summary>
        /// The names of the two reference properties as text, for queries that name a property by
        /// string.
        /// </summary>
        public const string PropertyNameTRole_Fk = "TRole_Fk";
        public const string PropertyNameTUser_Fk = "TUser_Fk";
    }
}
