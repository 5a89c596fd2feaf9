/*
 * Describes one entity with a page string, a table name, process name, description, number and
 * sort string, an order number and a parent Guid. PartyJoin_Information and PartyJoin_UserMap
 * reference it as an object.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PartyJoin_Entity
    {
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public bool? DelFlag { get; set; }
        /// <summary>
        /// EditDate and Sys_CreateTime are non-nullable DateTime here, unlike the nullable dates in
        /// the other classes, so they always hold a value.
        /// </summary>
        public DateTime EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string EntityPage { get; set; }
        public string EntityTableName { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        /// <summary>
        /// The DataAnnotations Key attribute marks PJ_EntityId as the primary key for frameworks
        /// that read these attributes.
        /// </summary>
        [Key]
        public Guid PJ_EntityId { get; set; }
        public string PJ_NodeSort { get; set; }
        public int? PJ_OrderNo { get; set; }
        /// <summary>
        /// PJ_ParentId is a plain Guid, not an object reference, and being non-nullable it cannot
        /// use null to show that a parent is absent.
        /// </summary>
        public Guid PJ_ParentId { get; set; }
        public string PJ_ProcessDescriptio { get; set; }
        public string PJ_ProcessName { get; set; }
        public int? PJ_ProcessNum { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime Sys_CreateTime { get; set; }
    }
}
