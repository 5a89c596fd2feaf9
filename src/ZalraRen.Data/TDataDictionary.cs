/*
 * Holds a dictionary header with a code, name, company, enabled text and sort order. ParentId and
 * IsTree can link headers into a tree.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TDataDictionary
    {
        public string Code { get; set; }
        public string CompanyId { get; set; }
        /// <summary>
        /// CreateDate is a non-nullable DateTime, so an unset value reads as DateTime.MinValue.
        /// ParentId likewise reads as Guid.Empty.
        /// </summary>
        public DateTime CreateDate { get; set; }
        [Key]
        public Guid DataDictionaryOID { get; set; }
        public DateTime? EditDate { get; set; }
        public string Enabled { get; set; }
        public string FullName { get; set; }
        public bool? IsTree { get; set; }
        public Guid ParentId { get; set; }
        public string Remark { get; set; }
        public int? SortCode { get; set; }
    }
}
