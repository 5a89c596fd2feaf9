using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OA_OfficialReceptions
    {
        /// <summary>
        /// Accompanying people are held as names, ids and a separate count, and the count is not
        /// derived from either list.
        /// </summary>
        public string AccomppanyPeople { get; set; }
        public int? AccomppanyPeopleCount { get; set; }
        public string AccomppanyPeopleIDs { get; set; }
        /// <summary>
        /// ActualCost, EstimatedCost and ReceptionStandard are nullable decimals with no ordering
        /// enforced, so an actual cost above the estimate is stored as given.
        /// </summary>
        public decimal? ActualCost { get; set; }
        public decimal? EstimatedCost { get; set; }
        public int? GuestCount { get; set; }
        public string GuestUnit { get; set; }
        public Guid HandlerOrg_FK { get; set; }
        public string HandlerOrgName { get; set; }
        public Guid HandlerUser_FK { get; set; }
        public string HandlerUserName { get; set; }
        public int? IDN { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsHandled { get; set; }
        public bool? OA_OfficialReceptions_ActiveFlag { get; set; }
        public bool? OA_OfficialReceptions_Flag { get; set; }
        public Guid OA_OfficialReceptionsOID { get; set; }
        public decimal? ReceptionStandard { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public const string PropertyNameHandlerUser_FK = "HandlerUser_FK";
        public const string PropertyNameStartFlowFlag = "StartFlowFlag";
    }
}
