/*
 * Ties an action to an entity type, an activity and a TActModel through three object references.
 * The action is described by its class, id, name and flow action id, and the row also has an order
 * number and a flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TEntityActPermission
    {
        public string ActionClass { get; set; }
        public string ActionID { get; set; }
        public string ActionName { get; set; }
        /// <summary>
        /// ActModelLst is a plain string that sits beside the single TActModel_Fk reference.
        /// </summary>
        public string ActModelLst { get; set; }
        public string FlowActionID { get; set; }
        public int? OrderNo { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public TActModel TActModel_Fk { get; set; }
        public TEntityActivity TEntityActivity_Fk { get; set; }
        public bool? TEntityActPermission_Flag { get; set; }
        public Guid TEntityActPermissionOID { get; set; }
        public TEntityType TEntityType_Fk { get; set; }
        /// <summary>
        /// Each of these constants holds the name of a property in this class, spelled as text.
        /// </summary>
        public const string PropertyNameFlowActionID = "FlowActionID";
        public const string PropertyNameOrderNo = "OrderNo";
        public const string PropertyNameTEntityActPermission_Flag = "TEntityActPermission_Flag";
        public const string PropertyNameTEntityType_Fk = "TEntityType_Fk";
    }
}
