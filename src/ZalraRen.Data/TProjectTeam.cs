/*
 * Records a person in a role on an entity, with a parent entity pair (FEntity and FEntityType), a
 * version and dates, keyed by PTId.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TProjectTeam
    {
        /// <summary>
        /// Entity, EntityType and Person are strings, not Guids or object references.
        /// </summary>
        public string Entity { get; set; }
        public string EntityType { get; set; }
        public string FEntity { get; set; }
        public string FEntityType { get; set; }
        public DateTime? FinishedTime { get; set; }
        public bool? IsValid { get; set; }
        public string Person { get; set; }
        public DateTime? PSureDate { get; set; }
        [Key]
        public Guid PTId { get; set; }
        public string Role { get; set; }
        public string Version { get; set; }
    }
}
