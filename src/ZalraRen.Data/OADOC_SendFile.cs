using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OADOC_SendFile
    {
        public string AttachName { get; set; }
        public string CheckPerson { get; set; }
        /// <summary>
        /// The check and recheck people are each stored twice, as a display name and as an OID
        /// string. Nothing ties the two together, so an update must change both.
        /// </summary>
        public string CheckPersonOID { get; set; }
        public string Contentype { get; set; }
        public string CopySend { get; set; }
        public string Copyto { get; set; }
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string DocNO { get; set; }
        public string DocType { get; set; }
        public string DraftDept { get; set; }
        public string DraftDeptName { get; set; }
        public string DraftMan { get; set; }
        public string DraftManLeaderPhone { get; set; }
        public string DraftManPhone { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string FileCharger { get; set; }
        public string GeneralChecker { get; set; }
        public int? IDN { get; set; }
        public Guid? InstanceID { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsIssued { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string KeyWords { get; set; }
        public string Memo { get; set; }
        /// <summary>
        /// OADOC_NOInit_FK is a Guid, while OADOC_NOInitResOID beside it is a string.
        /// </summary>
        public Guid OADOC_NOInit_FK { get; set; }
        public string OADOC_NOInitResOID { get; set; }
        public Guid OADOC_SendFileOID { get; set; }
        public int? PrintNum { get; set; }
        public string ReCheckPerson { get; set; }
        public string ReCheckPersonOID { get; set; }
        public string SecretLev { get; set; }
        public string Sendto { get; set; }
        public string SendType { get; set; }
        /// <summary>
        /// SerialNum is an int? here but a string in OADOC_RecFile. Here 9 sorts before 10, and
        /// comparing the two classes needs a conversion.
        /// </summary>
        public int? SerialNum { get; set; }
        public DateTime? SigDT { get; set; }
        public string Signature { get; set; }
        public Guid? SignatureOID { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Unlike CreateUserId above, this creator id is nullable.
        /// </summary>
        public Guid? Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        /// <summary>
        /// The division and organisation ids are nullable Guids, so a record may have neither.
        /// </summary>
        public Guid? SYS_DIVISION { get; set; }
        public Guid? SYS_ORG { get; set; }
        public string Title { get; set; }
        public string UrgentLev { get; set; }
        public string Year { get; set; }
    }
}
