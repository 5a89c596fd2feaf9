/*
 * Holds an organisation name and a root organisation id with audit and status columns, keyed by
 * the int TIDNOID.
 */
using System;

namespace ZalraRen.Data
{
    public class TIDN
    {
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public string OrganizeName { get; set; }
        public string RootOrganizeId { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public bool? TIDN_ActivityFlag { get; set; }
        public bool? TIDN_Flag { get; set; }
        /// <summary>
        /// TIDNOID is an int, not a Guid, and defaults to 0. TOrganize and TRole reach this row
        /// through their IDN property.
        /// </summary>
        public int TIDNOID { get; set; }
    }
}
