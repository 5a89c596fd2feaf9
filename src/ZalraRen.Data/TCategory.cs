/*
 * Holds one category: its name, cascade ID, subject code and name, description, parent Guid,
 * company Guid, enable and status flags, ordering, a TIDN reference, and creation and edit audit
 * data, plus a constant naming CategoryName.
 */
using System;

namespace ZalraRen.Data
{
    public class TCategory
    {
        public string CascadeId { get; set; }
        public string CategoryName { get; set; }
        public Guid CompanyID { get; set; }
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public string EditContent { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public bool? Enable { get; set; }
        /// <summary>
        /// IDN is typed TIDN here, not int? as in the other classes, so code reading IDN must
        /// handle a different type for this class.
        /// </summary>
        public TIDN IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public Guid ParentId { get; set; }
        public string SubjectCode { get; set; }
        public string SubjectName { get; set; }
        /// <summary>
        /// Sys_CreaterId is a string, while the creator fields in the other classes are Guids.
        /// </summary>
        public string Sys_CreaterId { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public bool? TCategory_ActiveFlag { get; set; }
        public bool? TCategory_Flag { get; set; }
        public string TCategoryDesc { get; set; }
        public Guid TCategoryOID { get; set; }
        /// <summary>
        /// The constant must equal the CategoryName property name; renaming the property leaves it
        /// stale.
        /// </summary>
        public const string PropertyNameCategoryName = "CategoryName";
    }
}
