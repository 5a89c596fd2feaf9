/*
 * Describes an entity type by code, name, class, table, title field, sub-entity table and a text
 * column EntityObjSqlStr. It also has flags for coding, planning, calculation and sub-entity.
 */
using System;

namespace ZalraRen.Data
{
    public class TEntityType
    {
        public DateTime? CreateTime { get; set; }
        public Guid CreateUserId { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string EntitiyTable { get; set; }
        public string EntityFieldTitle { get; set; }
        public string EntityObjSqlStr { get; set; }
        public string EntityTypeClass { get; set; }
        public string EntityTypeCode { get; set; }
        public string EntityTypeName { get; set; }
        /// <summary>
        /// Each Is* flag is a bool?, so null, false and true are three distinct states to test for.
        /// </summary>
        public bool? IsCalculation { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsNeedCoding { get; set; }
        public bool? IsNeedPlan { get; set; }
        public bool? IsSubEntity { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public string SubEntityTable { get; set; }
        public Guid TEntityTypeOID { get; set; }
        /// <summary>
        /// Holds the text "DelFlag", the name of the property above.
        /// </summary>
        public const string PropertyNameDelFlag = "DelFlag";
    }
}
