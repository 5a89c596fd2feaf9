/*
 * Holds one PartyJoin26 record as plain properties: title and content strings, backup strings,
 * nullable flags and timestamps, and nullable Guids for the editor, creator and user, plus a
 * constant naming the UserID property.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PartyJoin26
    {
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public int? CheckMark { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        /// <summary>
        /// EditUserId, Sys_Creater and UserID are nullable here, unlike the matching fields in
        /// PartyJoin25, 27, 29 and 30, so reads must allow for null.
        /// </summary>
        public Guid? EditUserId { get; set; }
        public DateTime? FinishTime { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFinished { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public string PartyJoin26Content { get; set; }
        public Guid PartyJoin26OID { get; set; }
        public Guid? Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string Title { get; set; }
        public Guid? UserID { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// The constant must match the UserID property name exactly, casing included; renaming the
        /// property does not update it.
        /// </summary>
        public const string PropertyNameUserID = "UserID";
    }
}
