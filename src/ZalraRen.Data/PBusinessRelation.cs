/*
 * Links the entity in BusiEntity with the entity in MeetActiEntity, each paired with a type Guid
 * (BusiEntityType and MeetActiEntityType), and stores a Score and a RealScore for that link. The
 * two PropertyName constants cover only the two entity Guids.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PBusinessRelation
    {
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public Guid BusiEntity { get; set; }
        public Guid BusiEntityType { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public Guid MeetActiEntity { get; set; }
        public Guid MeetActiEntityType { get; set; }
        public int? OrderNo { get; set; }
        public Guid PBusinessRelationOID { get; set; }
        /// <summary>
        /// RealScore and Score are int? here but double? in PAdvice and PConnectPeople, so moving a
        /// score into this class needs an explicit cast, which drops the fraction: (int)7.5 becomes
        /// 7.
        /// </summary>
        public int? RealScore { get; set; }
        public int? Score { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public const string PropertyNameBusiEntity = "BusiEntity";
        public const string PropertyNameMeetActiEntity = "MeetActiEntity";
    }
}
