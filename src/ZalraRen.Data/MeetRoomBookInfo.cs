using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class MeetRoomBookInfo
    {
        public string BookMeetBookName { get; set; }
        /// <summary>
        /// Delflag is an int?, not the bool? that several sibling classes use for their delete
        /// field.
        /// </summary>
        public int? Delflag { get; set; }
        public string DepLeaderId { get; set; }
        public string DepLeaderView { get; set; }
        public string ExternalMember { get; set; }
        /// <summary>
        /// HostDepartment holds the related TOrganize object itself, not its key.
        /// </summary>
        public TOrganize HostDepartment { get; set; }
        public string InnerMemberId { get; set; }
        public bool? IsAferReception { get; set; }
        /// <summary>
        /// Unlike the neighbouring bool? flags, IsAudit is a nullable int, so it can carry more
        /// than two states.
        /// </summary>
        public int? IsAudit { get; set; }
        public bool? IsDLAudit { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsLeader { get; set; }
        public bool? IsMRMAudit { get; set; }
        public bool? IsPhoto { get; set; }
        public bool? IsPrtTableSign { get; set; }
        public bool? IsReception { get; set; }
        public bool? IsReport { get; set; }
        public bool? IsScreen { get; set; }
        public bool? IsSecretary { get; set; }
        public bool? IsService { get; set; }
        public bool? IsSigningSeat { get; set; }
        public bool? IsTransport { get; set; }
        public bool? IsVoicetube { get; set; }
        public DateTime? MeetingETime { get; set; }
        public string MeetingLeaderId { get; set; }
        public DateTime? MeetingSTime { get; set; }
        public bool? MeetRoomBookInfo_ActiveFlag { get; set; }
        public bool? MeetRoomBookInfo_Flag { get; set; }
        /// <summary>
        /// The [Key] attribute from DataAnnotations marks this Guid as the record's identifier, and
        /// it is the only member of the class so marked.
        /// </summary>
        [Key]
        public Guid MeetRoomBookInfoOid { get; set; }
        /// <summary>
        /// MeetRoomInfo_FK holds the whole MeetRoomInfo object, whose own [Key] is
        /// MeetRoomInfo_OID.
        /// </summary>
        public MeetRoomInfo MeetRoomInfo_FK { get; set; }
        public string MRManagerId { get; set; }
        public string MRManagerView { get; set; }
        public string OtherMemner { get; set; }
        public string ScreenMsg { get; set; }
        public string ScreenMsgUrl { get; set; }
        public string SecretaryId { get; set; }
        public string SigningSeatMsg { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// The creator and editor ids are non-nullable Guids, while the matching times are
        /// nullable.
        /// </summary>
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public DateTime? Sys_EditDate { get; set; }
        public Guid Sys_EditUserId { get; set; }
        public string TableSignMsg { get; set; }
        public string TransportAddr { get; set; }
        public string TransportContact { get; set; }
        public int? TransportMemCount { get; set; }
    }
}
