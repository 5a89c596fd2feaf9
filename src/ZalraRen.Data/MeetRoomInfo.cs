using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class MeetRoomInfo
    {
        public int? Delfag { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsScreen { get; set; }
        public bool? IsSigningSeat { get; set; }
        public bool? IsVoicetube { get; set; }
        public bool? MeetRoomInfo_ActiveFlag { get; set; }
        public bool? MeetRoomInfo_Flag { get; set; }
        /// <summary>
        /// Bookings hold the whole object rather than copying this value.
        /// </summary>
        [Key]
        public Guid MeetRoomInfo_OID { get; set; }
        public string MRAddr { get; set; }
        /// <summary>
        /// MRCName holds a TUser object, not text, unlike the string MRCPhone beside it.
        /// </summary>
        public TUser MRCName { get; set; }
        public string MRCPhone { get; set; }
        public int? MRMemCount { get; set; }
        public string MRName { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public DateTime? Sys_EditDate { get; set; }
        public Guid Sys_EditUserId { get; set; }
    }
}
