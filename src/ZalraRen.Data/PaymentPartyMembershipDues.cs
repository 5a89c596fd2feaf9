/*
 * Stores one dues row: an amount and a nullable paid flag for each of the twelve months, a total,
 * a yearly value, a financial number, a remark, status and workflow flags, a party branch, and a
 * TUser reference. Constants name three properties as strings. The class holds values only: it
 * calculates nothing and checks no field against another.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PaymentPartyMembershipDues
    {
        /// <summary>
        /// Each month is a non-nullable decimal amount paired with a nullable bool XxxPay flag.
        /// Because amount and flag are separate, a month can show an amount while its flag is false
        /// or null.
        /// </summary>
        public decimal Apr { get; set; }
        public bool? AprPay { get; set; }
        public decimal Aug { get; set; }
        public bool? AugPay { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public decimal Dec { get; set; }
        public bool? DecPay { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public decimal Feb { get; set; }
        public bool? FebPay { get; set; }
        public string FinancialNo { get; set; }
        /// <summary>
        /// FinishPay is stored on its own; the class does not set it from the twelve monthly flags.
        /// </summary>
        public bool? FinishPay { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public decimal Jan { get; set; }
        public bool? JanPay { get; set; }
        public decimal Jul { get; set; }
        public bool? JulPay { get; set; }
        public decimal Jun { get; set; }
        public bool? JunPay { get; set; }
        public decimal Mar { get; set; }
        public bool? MarPay { get; set; }
        public decimal May { get; set; }
        public bool? MayPay { get; set; }
        public decimal Nov { get; set; }
        public bool? NovPay { get; set; }
        public decimal Oct { get; set; }
        public bool? OctPay { get; set; }
        public int? OrderNo { get; set; }
        public Guid PartyBranch_FK { get; set; }
        public string PartyBranchName { get; set; }
        /// <summary>
        /// The Key attribute makes PPmdOID the primary key.
        /// </summary>
        [Key]
        public Guid PPmdOID { get; set; }
        public string Remark { get; set; }
        public decimal Sep { get; set; }
        public bool? SepPay { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        /// <summary>
        /// Total is a separate stored decimal. Nothing here sums the monthly amounts into it, so
        /// after editing months Jan 10 and Feb 10, Total stays whatever it was before.
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// TUserOID holds a TUser object despite its OID-style name.
        /// </summary>
        public TUser TUserOID { get; set; }
        public int? YearPay { get; set; }
        /// <summary>
        /// These constants must match the property names exactly; renaming a property does not
        /// update its constant.
        /// </summary>
        public const string PropertyNamePPmdOID = "PPmdOID";
        public const string PropertyNameTUserOID = "TUserOID";
        public const string PropertyNameYearPay = "YearPay";
    }
}
