/*
 * Holds one leave request as a bag of settable properties with no behaviour of its own. It has
 * text fields for who applied and who is absent, nullable dates for the planned and actual
 * periods, nullable flags, and Guid identifiers. Five string constants spell out property names so
 * other code can refer to those properties by text.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class LeaveApply
    {
        public string Address { get; set; }
        public string ApplyOrgID { get; set; }
        public string ApplyOrgName { get; set; }
        public string ApplyReason { get; set; }
        /// <summary>
        /// ApplyUserID is a non-nullable Guid, so it holds a value even if never assigned;
        /// Sys_Creater below is nullable and can be missing.
        /// </summary>
        public Guid ApplyUserID { get; set; }
        public string ApplyUserName { get; set; }
        public string ContractPerson { get; set; }
        public string ContractPersonPhone { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public DateTime? JoinWorkTime { get; set; }
        public bool? LeaveApply_ActiveFlag { get; set; }
        public bool? LeaveApply_Flag { get; set; }
        public Guid LeaveApplyOID { get; set; }
        public int? LeaveDaytime { get; set; }
        public string LeaveOrgID { get; set; }
        public string LeaveOrgName { get; set; }
        public string LeaveType { get; set; }
        public Guid LeaveUserID { get; set; }
        public string LeaveUserName { get; set; }
        public int? OrderNo { get; set; }
        public string PersonType { get; set; }
        public DateTime? PlanFinishDate { get; set; }
        /// <summary>
        /// Planned and real start and finish dates are four independent nullable values, and
        /// nothing in this class checks that a finish falls after its start.
        /// </summary>
        public DateTime? PlanStartDate { get; set; }
        public DateTime? RealFinishDate { get; set; }
        public DateTime? RealStartDate { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid? Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string Telephone { get; set; }
        /// <summary>
        /// Each constant's text equals the name of the property it labels. C# copies const values
        /// into the code that uses them, so a rename here needs the text kept matching and those
        /// callers rebuilt.
        /// </summary>
        public const string PropertyNameApplyUserID = "ApplyUserID";
        public const string PropertyNameApplyUserName = "ApplyUserName";
        public const string PropertyNameLeaveType = "LeaveType";
        public const string PropertyNamePersonType = "PersonType";
        public const string PropertyNameStartFlowFlag = "StartFlowFlag";
    }
}
