using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OADOC_RecFile
    {
        public string AttachName { get; set; }
        public string Contentype { get; set; }
        public int? IDN { get; set; }
        public Guid InstanceID { get; set; }
        public bool? IsFlowEnd { get; set; }
        public string KeyWords { get; set; }
        public string Memo { get; set; }
        public bool? OADOC_RecFile_ActiveFlag { get; set; }
        public bool? OADOC_RecFile_Flag { get; set; }
        public Guid OADOC_RecFileOID { get; set; }
        public string OrgFrom { get; set; }
        /// <summary>
        /// OunterNO, RecFileSerialNo and SerialNum are all text, so any ordering on them compares
        /// characters: "10" sorts before "9".
        /// </summary>
        public string OunterNO { get; set; }
        public DateTime? ReceiveDT { get; set; }
        public string RecFileDealPerson { get; set; }
        public string RecFileSerialNo { get; set; }
        public string RecType { get; set; }
        /// <summary>
        /// RecvNum is a nullable int, unlike the text numbering fields above.
        /// </summary>
        public int? RecvNum { get; set; }
        public string SecretLev { get; set; }
        public string SenderName { get; set; }
        public string SerialNum { get; set; }
        public DateTime? SigDT { get; set; }
        public string Signature { get; set; }
        /// <summary>
        /// SignatureOID is a non-nullable Guid here, while OADOC_SendFile keeps its own as Guid?.
        /// </summary>
        public Guid SignatureOID { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public DateTime? Sys_EditDate { get; set; }
        public Guid Sys_EditUserId { get; set; }
        public string Title { get; set; }
        public string UrgentLev { get; set; }
        public string Year { get; set; }
        /// <summary>
        /// Each constant must stay equal to the name of its property, and const text is copied into
        /// callers at build time.
        /// </summary>
        public const string PropertyNameStartFlowFlag = "StartFlowFlag";
        public const string PropertyNameSys_Creater = "Sys_Creater";
        public const string PropertyNameTitle = "Title";
    }
}
