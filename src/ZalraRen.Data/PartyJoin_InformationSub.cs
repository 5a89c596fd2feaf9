/*
 * Holds one sub-entry of an information item: name, count, remark, order and finish state, with
 * object references to a PartyJoin_Information and a PartyJoin16. This places it under the
 * entity-to-information chain and links it to a PartyJoin16 record.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PartyJoin_InformationSub
    {
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public DateTime? FinishTime { get; set; }
        public int? IDN { get; set; }
        public string InformationName { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFinished { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        /// <summary>
        /// Num is a nullable int, separate from InformationNeedNum on the parent item; nothing here
        /// compares the two.
        /// </summary>
        public int? Num { get; set; }
        public int? OrderNo { get; set; }
        /// <summary>
        /// PartyJoin_KF holds a PartyJoin16 object, not a Guid.
        /// </summary>
        public PartyJoin16 PartyJoin_KF { get; set; }
        /// <summary>
        /// PJ_Information_FK holds the parent PartyJoin_Information object; despite its FK-style
        /// name, it is a reference, not a key value.
        /// </summary>
        public PartyJoin_Information PJ_Information_FK { get; set; }
        [Key]
        public Guid PJ_InformationSubOID { get; set; }
        public string Remark { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
    }
}
