/*
 * Holds an opinion recorded on a work item. It stores who gave it and in which role, the opinion
 * text and type, agree and sign markers, a signature as bytes, and the entity, entity type and
 * times.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TEntityWorkItemOpinion
    {
        public string ActDefId { get; set; }
        public string Activity { get; set; }
        public string CharacteristicValue { get; set; }
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string DomainName { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public DateTime? EndTime { get; set; }
        /// <summary>
        /// Entity and EntityType are Guids here. TEntityWorkItem keeps Entity as a string and
        /// EntityType as an object.
        /// </summary>
        public Guid Entity { get; set; }
        public Guid EntityType { get; set; }
        public string EntityWorkItemId { get; set; }
        public string EntityWorkItemStatusCode { get; set; }
        /// <summary>
        /// IsAgree and IsSign are int?, not bool, so besides null they can hold more than two
        /// values.
        /// </summary>
        public int? IsAgree { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public int? IsSign { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public Guid OpePerson { get; set; }
        public string OpePersonName { get; set; }
        public string Opinion { get; set; }
        public int? OpinionType { get; set; }
        /// <summary>
        /// proceIntId and WorkItemId are int?, while WorkItemId in TEntityWorkItem is a string, so
        /// matching the two needs a conversion.
        /// </summary>
        public int? proceIntId { get; set; }
        public string Role { get; set; }
        public string RoleName { get; set; }
        public byte[] Signature { get; set; }
        public DateTime? StartTime { get; set; }
        public bool? TEntityWorkItemOpinio_Active { get; set; }
        public bool? TEntityWorkItemOpinio_Flag { get; set; }
        public Guid TEntityWorkItemOpinionOID { get; set; }
        public string Title { get; set; }
        public string Version { get; set; }
        public int? WorkItemId { get; set; }
        /// <summary>
        /// The constants hold five property names as text. PropertyNameproceIntId keeps the
        /// lower-case spelling of its property.
        /// </summary>
        public const string PropertyNameActDefId = "ActDefId";
        public const string PropertyNameDomainName = "DomainName";
        public const string PropertyNameEntity = "Entity";
        public const string PropertyNameWorkItemId = "WorkItemId";
        public const string PropertyNameproceIntId = "proceIntId";
    }
}
