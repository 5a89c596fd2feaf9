/*
 * Holds extra details of an organisation, such as its address, contacts, bank, tax, licence,
 * credit and trade fields. It is tied to the organisation by the Guid TOrganize_Fk.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TOrganizeExt
    {
        public string Address { get; set; }
        public string AreaCode { get; set; }
        public string BankAccountNO { get; set; }
        public string BankName { get; set; }
        public string Contacter { get; set; }
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public string CreditClass { get; set; }
        /// <summary>
        /// CreditMax is a decimal?, so a missing limit is null rather than 0. TaxRate is a string
        /// and must be parsed before any arithmetic.
        /// </summary>
        public decimal? CreditMax { get; set; }
        public bool? DelFlag { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string EMail { get; set; }
        public string EnrollAddr { get; set; }
        public string Fax { get; set; }
        public string ForeignName { get; set; }
        public string InvoiceHeader { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string JuridicalPerson { get; set; }
        public string LiscenseNO { get; set; }
        public string MoneyType { get; set; }
        public int? OrderNo { get; set; }
        public string ORGKind { get; set; }
        public string ORGStyle { get; set; }
        public string PostCode { get; set; }
        public string SubjectNO { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string TaxNO { get; set; }
        public string TaxRate { get; set; }
        public string TelephoneNO { get; set; }
        /// <summary>
        /// TOrganize_Fk here is a Guid, while TOrgRoleMap and TOrgUserMap hold a TOrganize object
        /// under the same name.
        /// </summary>
        public Guid TOrganize_Fk { get; set; }
        public string TOrganizeExtDESC { get; set; }
        public Guid TOrganizeExtOID { get; set; }
        public string TradeType { get; set; }
        public string VorgType { get; set; }
        public string WEBAddress { get; set; }
    }
}
