/*
 * Holds the handling of a task as plain settable properties: handler, handle time, result, score
 * and reason, and overdue state. It links to its task through a PTask object reference rather than
 * a Guid. Several task fields are repeated here as separate properties.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PTaskHandle
    {
        public DateTime? AssignDate { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string Handler { get; set; }
        public Guid HandlerID { get; set; }
        public DateTime? HandleTime { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        /// <summary>
        /// IsOverdue is stored, not computed, so it does not change when LimitDate or HandleTime
        /// change.
        /// </summary>
        public bool? IsOverdue { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public DateTime? LimitDate { get; set; }
        public int? OrderNo { get; set; }
        /// <summary>
        /// Unlike the Guid _FK properties in PRegime and PSudyNote, PTask_FK holds a PTask object
        /// reference; it is null until assigned, so reading its members needs a null check first.
        /// </summary>
        public PTask PTask_FK { get; set; }
        public Guid PTaskHandleOID { get; set; }
        public double? RealScore { get; set; }
        public string ReceiveDept { get; set; }
        public string ReceiveDeptID { get; set; }
        public string Result { get; set; }
        public double? Score { get; set; }
        public string ScoreReason { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string TaskDescription { get; set; }
        /// <summary>
        /// TaskName, TaskDescription, ReceiveDept and LimitDate are separate properties; nothing
        /// here keeps them equal to the matching values on PTask_FK.
        /// </summary>
        public string TaskName { get; set; }
    }
}
