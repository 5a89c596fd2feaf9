/*
 * Describes a page element: its DOM id, name and type, class, icon, attributes, script and remark.
 * It is attached to a TEntityActivity through Welraro_Module_Fk.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TModuleElement
    {
        public string Attr { get; set; }
        public DateTime? CreateTime { get; set; }
        /// <summary>
        /// CreateUserId and EditUserId are Guid? here, so they may be null. Sys_Creater is a plain
        /// Guid and reads Guid.Empty when unset.
        /// </summary>
        public Guid? CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string DomId { get; set; }
        public string DomName { get; set; }
        public string DomType { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid? EditUserId { get; set; }
        public string ElementClass { get; set; }
        public string Icon { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// Script and Attr are free text, and this class does not check their content.
        /// </summary>
        public string Script { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public bool? TModuleElement_ActiveFlag { get; set; }
        public bool? TModuleElement_Flag { get; set; }
        public Guid TModuleElementOID { get; set; }
        public TEntityActivity Welraro_Module_Fk { get; set; }
    }
}
