using System;

namespace ZalraRen.Data
{
    /// <summary>
    /// One finished work item of the current user, as the finished-work page lists it.
    /// </summary>
    public class FinishWorkList
    {
        public string workItemId { get; set; }
        public string ObjName { get; set; }
        public string OpeName { get; set; }
        public string EntityTypeName { get; set; }
        public string CTime { get; set; }
        public string ETime { get; set; }
    }
}
