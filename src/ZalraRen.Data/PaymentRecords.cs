/*
 * Stores one payment record: the amount, payer and product Guids, trade numbers, prepay and
 * transaction IDs, bank, fee and trade types, client IPs and phone model, result and error fields,
 * start, expiry and end-of-payment times, three business Guids, and status and workflow flags.
 * Constants name five of the properties. The class only holds values and checks nothing.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PaymentRecords
    {
        public string Attach { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public string BankType { get; set; }
        public string Body { get; set; }
        public string CreateIp { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string ErrCodeDes { get; set; }
        public string FeeType { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFinish { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsSubscribe { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string LimitPay { get; set; }
        /// <summary>
        /// Money is a nullable decimal, so a record can exist before an amount is set.
        /// </summary>
        public decimal? Money { get; set; }
        public string Openid { get; set; }
        public int? OrderNo { get; set; }
        /// <summary>
        /// OutTradeNo and OutTradeNoSN are independent strings; nothing here derives one from the
        /// other or enforces uniqueness.
        /// </summary>
        public string OutTradeNo { get; set; }
        public string OutTradeNoSN { get; set; }
        /// <summary>
        /// Payer and ProductID are non-nullable Guids, held as raw values, not object references.
        /// </summary>
        public Guid Payer { get; set; }
        public Guid PaymentRecordsOID { get; set; }
        public string PhoneModel { get; set; }
        public string PrepayId { get; set; }
        public Guid ProductID { get; set; }
        public string ResultCode { get; set; }
        public string SpbillCreateIp { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        /// <summary>
        /// TimeStart, TimeExpire and TimeEndPay are nullable and not ordered against each other by
        /// the class, so an unfinished payment can leave TimeEndPay null.
        /// </summary>
        public DateTime? TimeEndPay { get; set; }
        public DateTime? TimeExpire { get; set; }
        public DateTime? TimeStart { get; set; }
        /// <summary>
        /// ToBusiness, ToBusiness2 and ToBusiness3 are three separate non-nullable Guids; only
        /// ToBusiness has a name constant.
        /// </summary>
        public Guid ToBusiness { get; set; }
        public Guid ToBusiness2 { get; set; }
        public Guid ToBusiness3 { get; set; }
        public string TradeType { get; set; }
        public string TransactionID { get; set; }
        /// <summary>
        /// Each constant must equal its property's name exactly; renaming a property leaves its
        /// constant stale.
        /// </summary>
        public const string PropertyNameOutTradeNo = "OutTradeNo";
        public const string PropertyNameOutTradeNoSN = "OutTradeNoSN";
        public const string PropertyNamePayer = "Payer";
        public const string PropertyNameResultCode = "ResultCode";
        public const string PropertyNameToBusiness = "ToBusiness";
    }
}
