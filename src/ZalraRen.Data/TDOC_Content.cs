/*
 * Holds a binary content blob with its content type and a name, tied to a business row by
 * BusinessTableName plus BusinessOID, and keyed by OADOC_ContentOID.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TDOC_Content
    {
        /// <summary>
        /// The owner is found by pairing the table name with this Guid, so both must be set for a
        /// lookup. BusinessOID alone does not say which table it belongs to.
        /// </summary>
        public Guid BusinessOID { get; set; }
        public string BusinessTableName { get; set; }
        public byte[] Content { get; set; }
        public string ContentType { get; set; }
        public bool? DelFlag { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        /// <summary>
        /// EditUserId and Sys_Creater are Guid? here, while Sys_EditUserId is a plain Guid that
        /// defaults to Guid.Empty.
        /// </summary>
        public Guid? EditUserId { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string OADOC_ContentName { get; set; }
        [Key]
        public Guid OADOC_ContentOID { get; set; }
        public int? OrderNo { get; set; }
        public string StartFlowFlag { get; set; }
        public Guid? Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public DateTime? Sys_EditDate { get; set; }
        public Guid Sys_EditUserId { get; set; }
        public bool? TDOC_FileTemplet_ActiveFlag { get; set; }
        public bool? TDOC_FileTemplet_Flag { get; set; }
    }
}
