using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OA_OrgUserMap
    {
        /// <summary>
        /// EntityTypeName, OrgName, RoleName and UserName hold display text next to the Guids, and
        /// nothing in this class refreshes them from the linked records.
        /// </summary>
        public string EntityTypeName { get; set; }
        public int? IDN { get; set; }
        public bool? IsValid { get; set; }
        /// <summary>
        /// This property is spelled ActiverFlag, so name-based lookups must use that text.
        /// </summary>
        public bool? OA_OrgUserMap_ActiverFlag { get; set; }
        public bool? OA_OrgUserMap_Flag { get; set; }
        public Guid OA_OrgUserMapOID { get; set; }
        public string OrgName { get; set; }
        public string RoleName { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public DateTime? Sys_EditDate { get; set; }
        public Guid Sys_EditUserId { get; set; }
        public Guid TEntityType_FK { get; set; }
        public Guid TOrganize_FK { get; set; }
        public Guid TRole_FK { get; set; }
        public Guid TUser_FK { get; set; }
        public string UserName { get; set; }
    }
}
