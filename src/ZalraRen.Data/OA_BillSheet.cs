using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OA_BillSheet
    {
        public string AccordingTo { get; set; }
        public string AccountCode { get; set; }
        /// <summary>
        /// AgreeAmount1 to 5 and NeedAmount1 to 5 are non-nullable decimals. An unused slot reads
        /// as 0 rather than null, so a bill that fills only slot 1 still carries 0 in slots 2 to 5.
        /// </summary>
        public decimal AgreeAmount1 { get; set; }
        public decimal AgreeAmount2 { get; set; }
        public decimal AgreeAmount3 { get; set; }
        public decimal AgreeAmount4 { get; set; }
        public decimal AgreeAmount5 { get; set; }
        /// <summary>
        /// AlreadyPay, BorrowAmount and ContractAmount are nullable, unlike the slot amounts, so
        /// they can be left without any value.
        /// </summary>
        public decimal? AlreadyPay { get; set; }
        public string backup1 { get; set; }
        public string backup2 { get; set; }
        public string backup3 { get; set; }
        public string BillReason1 { get; set; }
        public string BillReason2 { get; set; }
        public string BillReason3 { get; set; }
        public string BillReason4 { get; set; }
        public string BillReason5 { get; set; }
        public string BillSheetTitle { get; set; }
        public string BillSubType { get; set; }
        public string BillType { get; set; }
        public decimal? BorrowAmount { get; set; }
        public string CompernyName { get; set; }
        public string ContraceCode { get; set; }
        public decimal? ContractAmount { get; set; }
        public Guid DeptID { get; set; }
        public string DeptName { get; set; }
        public string Handler { get; set; }
        public int? IDN { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTrip { get; set; }
        public decimal NeedAmount1 { get; set; }
        public decimal NeedAmount2 { get; set; }
        public decimal NeedAmount3 { get; set; }
        public decimal NeedAmount4 { get; set; }
        public decimal NeedAmount5 { get; set; }
        public Guid OA_AssetApply_FK { get; set; }
        public Guid OA_BillSheetOID { get; set; }
        public Guid OA_OfficialReceptions_FK { get; set; }
        /// <summary>
        /// This property is spelled ActiverFlag, so string lookups must use that exact text.
        /// </summary>
        public bool? OABillSheet_ActiverFlag { get; set; }
        public bool? OABillSheet_Flag { get; set; }
        /// <summary>
        /// OABorrowMoney_Fk is kept as text, while the other links in this class are Guids.
        /// </summary>
        public string OABorrowMoney_Fk { get; set; }
        public Guid OABusiTripApply_FK { get; set; }
        public Guid OATripSheet_FK { get; set; }
        public string PayBankName { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public DateTime? Sys_EditDate { get; set; }
        public Guid Sys_EditUserId { get; set; }
        public int? TicketNum { get; set; }
        /// <summary>
        /// TolAgreeAmount and TolNeedAmount are stored, not derived; nothing in this class sums the
        /// five slots into them.
        /// </summary>
        public decimal? TolAgreeAmount { get; set; }
        public decimal? TolNeedAmount { get; set; }
        /// <summary>
        /// Const text must match the property name. Callers compile in the value, so changing it
        /// needs them rebuilt.
        /// </summary>
        public const string PropertyNameBillSheetTitle = "BillSheetTitle";
        public const string PropertyNameBillSubType = "BillSubType";
        public const string PropertyNameBillType = "BillType";
        public const string PropertyNameStartFlowFlag = "StartFlowFlag";
        public const string PropertyNameSys_Creater = "Sys_Creater";
    }
}
