/*
 * Holds one appraiser's result in an appraisal: the appraiser and the appraised user, each as a
 * Guid plus a name, a nullable level, and three int counts, with a PAppraisal object reference
 * back to the header. Unlike most counts in these classes, GoodNo, PassNo and UnPassNo are
 * non-nullable, so an unset count reads as 0 rather than null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PAppraisalDetail
    {
        public int? AppraisalLevel { get; set; }
        public string AppraiserName { get; set; }
        public Guid AppraiserOid { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public int GoodNo { get; set; }
        public int? IDN { get; set; }
        public bool? IsAppraisal { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        /// <summary>
        /// Holds the parent PAppraisal object, so PropertyNamePAppraisal_FK below names this object
        /// property, not a Guid column.
        /// </summary>
        public PAppraisal PAppraisal_FK { get; set; }
        public Guid PAppraisalDetailOID { get; set; }
        public string PAppraisalItemPrice { get; set; }
        public int PassNo { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public int UnPassNo { get; set; }
        public Guid UserID { get; set; }
        public string UserName { get; set; }
        public const string PropertyNameAppraiserOid = "AppraiserOid";
        public const string PropertyNamePAppraisal_FK = "PAppraisal_FK";
        public const string PropertyNameUserID = "UserID";
    }
}
