using System;

namespace ZalraRen.Data
{
    public class TEntityWorkItemStatus
    {
        public string EntityWorkItemStatusCode { get; set; }
        public string EntityWorkItemStatusName { get; set; }
    }
}
