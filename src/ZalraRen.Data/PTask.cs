/*
 * Holds a task as plain settable properties: it is assigned from one department to a receiving
 * department, with name, description, assign and limit dates, and scores. PTaskHandle refers to it
 * through its PTask_FK property, which holds a PTask object, and repeats several of these fields.
 * Three constants give property names as strings.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PTask
    {
        public DateTime? AssignDate { get; set; }
        public string AssignDept { get; set; }
        /// <summary>
        /// Department identifiers are strings stored beside the display names AssignDept and
        /// ReceiveDept; each pair is set separately and can drift apart.
        /// </summary>
        public string AssignDeptID { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public Guid CompanyID { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public Guid EntityType { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        /// <summary>
        /// LimitDate and AssignDate are nullable and unchecked, so a limit earlier than the assign
        /// date is accepted.
        /// </summary>
        public DateTime? LimitDate { get; set; }
        public int? OrderNo { get; set; }
        public Guid PTaskOID { get; set; }
        public double? RealScore { get; set; }
        public string ReceiveDept { get; set; }
        public string ReceiveDeptID { get; set; }
        public double? Score { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string TaskDescription { get; set; }
        public string TaskName { get; set; }
        /// <summary>
        /// Each constant must equal its property's name; the compiler does not link the string to
        /// Sys_CreateTime, Sys_Creater or TaskName.
        /// </summary>
        public const string PropertyNameSys_CreateTime = "Sys_CreateTime";
        public const string PropertyNameSys_Creater = "Sys_Creater";
        public const string PropertyNameTaskName = "TaskName";
    }
}
