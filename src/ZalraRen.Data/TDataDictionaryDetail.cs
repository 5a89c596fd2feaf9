/*
 * Holds one entry of a dictionary, with a code, name, enabled text, delete mark and sort order. It
 * is linked to its TDataDictionary header through the DataDictionary_Fk reference.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TDataDictionaryDetail
    {
        public string Code { get; set; }
        public DateTime CreateDate { get; set; }
        public Guid CreateUserId { get; set; }
        public string CreateUserName { get; set; }
        /// <summary>
        /// This is an object reference rather than a Guid, so the header's DataDictionaryOID is
        /// reached through this property.
        /// </summary>
        public TDataDictionary DataDictionary_Fk { get; set; }
        [Key]
        public Guid DataDictionaryDetailOID { get; set; }
        public string DeleteMark { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string EditUserName { get; set; }
        public string Enabled { get; set; }
        public string FullName { get; set; }
        public Guid ParentId { get; set; }
        public string Remark { get; set; }
        public int? SortCode { get; set; }
        /// <summary>
        /// These constants hold property names as text. Each matches a property in this class, and
        /// two of them hold the same name, DataDictionary_Fk.
        /// </summary>
        public const string FTPropertyNameDataDictionary_Fk = "DataDictionary_Fk";
        public const string FTPropertyNameDataDictionaryDetailOID = "DataDictionaryDetailOID";
        public const string PropertyNameCode = "Code";
        public const string PropertyNameDataDictionary_Fk = "DataDictionary_Fk";
        public const string PropertyNameEnabled = "Enabled";
    }
}
