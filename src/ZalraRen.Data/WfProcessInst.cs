using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    /// <summary>
    /// A running or finished process of the workflow engine (WorkFlow): its int id is the FlowInstanceId /
    /// proceIntId / procInstId the callers pass; Context holds its relevant data as a JSON object of strings.
    /// </summary>
    public class WfProcessInst
    {
        [Key]
        public int ProcInstId { get; set; }
        public string ProcessDefCode { get; set; }
        public string ProcessDefName { get; set; }
        public string Entity { get; set; }
        public string EntityType { get; set; }
        public string Title { get; set; }
        public Guid Starter { get; set; }
        public Guid StarterRole { get; set; }
        public string State { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string Context { get; set; }
    }
}
