/*
 * Holds one payment product as plain properties: name, abbreviation and remark strings, validity,
 * deletion and ordering fields, and creator and editor audit data.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PaymentProduct
    {
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public int? IDN { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        /// <summary>
        /// PaymentRecords refers to products through a plain ProductID Guid, not through an object
        /// of this type.
        /// </summary>
        public Guid PaymentProductOID { get; set; }
        public string ProductAbbr { get; set; }
        public string ProductName { get; set; }
        public string ProductRemark { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
    }
}
