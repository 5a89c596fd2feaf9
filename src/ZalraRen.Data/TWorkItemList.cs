/*
 * Has no [Key] and no TWorkItemListOID, so Db maps no table for it. It only carries a work item's
 * names, time as text and change flags.
 */
using System;

namespace ZalraRen.Data
{
    public class TWorkItemList
    {
        public string CTime { get; set; }
        public string EntityTypeName { get; set; }
        public bool IsChanged { get; set; }
        public bool IsDeleted { get; set; }
        public string ObjName { get; set; }
        public string OpeName { get; set; }
        public string SpecsName { get; set; }
        public string SubPjtName { get; set; }
        public string workItemId { get; set; }
    }
}
