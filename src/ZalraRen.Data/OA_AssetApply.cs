using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OA_AssetApply
    {
        /// <summary>
        /// The org is identified by a string here, not a Guid.
        /// </summary>
        public string ApplyOrgID { get; set; }
        public string ApplyOrgName { get; set; }
        public string ApplyUserName { get; set; }
        public bool? IsInspected { get; set; }
        public Guid OA_AssetApplyOID { get; set; }
    }
}
