/*
 * Holds one work item. Its activity, entity type and status are object references, while the
 * entity, role, process instance and version are strings. It also has start, end and limit times
 * and is keyed by id.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TEntityWorkItem
    {
        public TEntityActivity Activity { get; set; }
        public DateTime? EndTime { get; set; }
        public string Entity { get; set; }
        public TEntityType EntityType { get; set; }
        /// <summary>
        /// The status is a TEntityWorkItemStatus object whose own key is a string code.
        /// </summary>
        public TEntityWorkItemStatus EntityWorkItemStatusCode { get; set; }
        /// <summary>
        /// [Key] makes the lower-case id the primary key. WorkItemId below is a separate string.
        /// </summary>
        [Key]
        public Guid id { get; set; }
        public bool? IsValid { get; set; }
        public DateTime? LimitDate { get; set; }
        public Guid OpePerson { get; set; }
        public string ProcessInst { get; set; }
        public string Role { get; set; }
        public DateTime? StartTime { get; set; }
        public string Version { get; set; }
        public string WorkItemCaption { get; set; }
        public string WorkItemId { get; set; }
        /// <summary>The engine's activity definition (LeaveApply_Wor1_Act2), activity instance and the work item this one was sent from.</summary>
        public string ActDefId { get; set; }
        public string ActInstId { get; set; }
        public string FromWorkItemId { get; set; }
        /// <summary>
        /// These constants hold the names of four properties above as text.
        /// </summary>
        public const string PropertyNameEntity = "Entity";
        public const string PropertyNameEntityType = "EntityType";
        public const string PropertyNameStartTime = "StartTime";
        public const string PropertyNameWorkItemId = "WorkItemId";
    }
}
