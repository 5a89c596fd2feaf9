using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OABorrowMoney
    {
        public string AccordingTo { get; set; }
        public string AccountCode { get; set; }
        public string Backup1 { get; set; }
        public string BillAddr { get; set; }
        public string Borrower { get; set; }
        public decimal BorrowMoney { get; set; }
        public string BorrowReason { get; set; }
        public string BorrowTitle { get; set; }
        public string BorrowType { get; set; }
        public string BusinessAddr { get; set; }
        public string CompernyName { get; set; }
        public string ContraceCode { get; set; }
        public decimal ContractAmount { get; set; }
        public Guid DeptID { get; set; }
        public string DeptName { get; set; }
        public int? FlowInstanceId { get; set; }
        public int? IDN { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? OABorrowMoney_ActiveFlag { get; set; }
        public bool? OABorrowMoney_Flag { get; set; }
        public Guid OABorrowMoneyOID { get; set; }
        public string OABusiTripApply_Fk { get; set; }
        public string PayBankName { get; set; }
        public string PayType { get; set; }
        public string PhoneNumber { get; set; }
        public string PrjName { get; set; }
        public decimal RepaymentBalance { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public decimal SureMoney { get; set; }
        public Guid? SYS_Creater { get; set; }
        public DateTime? SYS_CreateTime { get; set; }
        public Guid? SYS_DIVISION { get; set; }
        public DateTime? Sys_EditDate { get; set; }
        public Guid? Sys_EditUserId { get; set; }
    }
}
