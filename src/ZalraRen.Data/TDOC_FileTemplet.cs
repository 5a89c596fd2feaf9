/*
 * Holds a document template: its name, type, file type and description, the template body as
 * bytes, the users who may use it, and two parallel sets of audit columns. It is keyed by
 * SYS_FileTempletOID.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TDOC_FileTemplet
    {
        public bool? DelFlag { get; set; }
        public string Description { get; set; }
        public string DocTempName { get; set; }
        public string DocTempType { get; set; }
        /// <summary>
        /// DocTplBody holds raw bytes. IsDocTplBody is stored as its own bool? and is not derived
        /// from this array.
        /// </summary>
        public byte[] DocTplBody { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string FileType { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsDocTplBody { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsUse { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public string StartFlowFlag { get; set; }
        /// <summary>
        /// SYS_Created and SYS_CreatedBy (a Guid?) sit beside Sys_CreateTime and Sys_Creater (a
        /// Guid). They are separate properties, so setting one pair leaves the other unchanged.
        /// </summary>
        public DateTime? SYS_Created { get; set; }
        public Guid? SYS_CreatedBy { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string SYS_Deleted { get; set; }
        public string SYS_DIVISION { get; set; }
        public DateTime? Sys_EditDate { get; set; }
        public Guid Sys_EditUserId { get; set; }
        /// <summary>
        /// [Key] makes SYS_FileTempletOID the primary key.
        /// </summary>
        [Key]
        public Guid SYS_FileTempletOID { get; set; }
        public DateTime? SYS_LAST_UPD { get; set; }
        public string SYS_LAST_UPD_BY { get; set; }
        public string SYS_ORG { get; set; }
        public string SYS_POSTN { get; set; }
        public string SYS_REPLACEMENT { get; set; }
        public bool? TDOC_FileTemplet_ActiveFlag { get; set; }
        public bool? TDOC_FileTemplet_Flag { get; set; }
        /// <summary>
        /// UseUsersName and UseUsersOID are plain strings. UseUsersOID is therefore not typed as a
        /// Guid like the other ids in this class.
        /// </summary>
        public string UseUsersName { get; set; }
        public string UseUsersOID { get; set; }
        /// <summary>
        /// varchar1 to varchar3 are general string columns, and this class sets no rule on their
        /// content.
        /// </summary>
        public string varchar1 { get; set; }
        public string varchar2 { get; set; }
        public string varchar3 { get; set; }
    }
}
