/*
 * Holds an article as plain settable properties: title, summary, content, category, publisher and
 * several publish and status flags. It is identified by the ID property marked with [Key]. Two
 * constants give the names of the Entity and EntityType properties.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PSyncWebSiteArticleTemp
    {
        public Guid ArticleCategoryID { get; set; }
        public string ArticleContent { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public Guid CompanyID { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public Guid Entity { get; set; }
        public Guid EntityType { get; set; }
        /// <summary>
        /// The [Key] attribute from DataAnnotations marks ID as the key for frameworks that read
        /// those attributes; it is the only property in these records that carries one.
        /// </summary>
        [Key]
        public Guid ID { get; set; }
        public bool? IsConfirmed { get; set; }
        public bool? IsPassed { get; set; }
        public bool? IsPublish { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string Publisher { get; set; }
        /// <summary>
        /// StatusId is an int? while the other records use a string Status, so status values here
        /// are numbers with no range enforced.
        /// </summary>
        public int? StatusId { get; set; }
        public string Summary { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string Title { get; set; }
        public string TypeRoute { get; set; }
        /// <summary>
        /// These strings must equal the Entity and EntityType property names; both properties are
        /// Guids that default to Guid.Empty.
        /// </summary>
        public const string PropertyNameEntity = "Entity";
        public const string PropertyNameEntityType = "EntityType";
    }
}
