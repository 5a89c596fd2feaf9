/*
 * Holds a registered-person entry as plain settable properties: registration number, status, unit,
 * dates and year, certificate and seal numbers, job status, the person's Guid and name, and
 * organization. It has no logic. The date and year fields are independent of one another.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PTalent
    {
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public string CertificateNumber { get; set; }
        public Guid CompanyID { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string JobStatus { get; set; }
        public DateTime? OpeningDate { get; set; }
        public int? OrderNo { get; set; }
        public Guid OrgID { get; set; }
        public string OrgName { get; set; }
        public string PracticesSealNum { get; set; }
        public Guid PTalentOID { get; set; }
        public string RegisteredEngineerName { get; set; }
        /// <summary>
        /// RegistrationDate, RegistrationValidTime and OpeningDate are independent DateTime?
        /// values; nothing here ties them together or checks their order.
        /// </summary>
        public DateTime? RegistrationDate { get; set; }
        public string RegistrationNo { get; set; }
        public string RegistrationStatus { get; set; }
        public string RegistrationUnit { get; set; }
        public DateTime? RegistrationValidTime { get; set; }
        /// <summary>
        /// RegistrationYear is an int? kept apart from RegistrationDate, so it is not derived from
        /// that date and can disagree with it.
        /// </summary>
        public int? RegistrationYear { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        /// <summary>
        /// UserID is a Guid, and a new instance holds Guid.Empty, so an unset user looks the same
        /// as one explicitly set to Guid.Empty.
        /// </summary>
        public Guid UserID { get; set; }
        public string UserName { get; set; }
    }
}
