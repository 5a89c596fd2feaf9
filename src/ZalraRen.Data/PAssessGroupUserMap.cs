/*
 * Ties a user to an assessment group through the AssessGroup_FK and UserId_FK Guids, keeps the
 * user's name alongside them, and carries a nullable IsInCharge flag; AssGroupUserMap is the
 * [Key].
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PAssessGroupUserMap
    {
        public Guid AssessGroup_FK { get; set; }
        [Key]
        public Guid AssGroupUserMap { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        /// <summary>
        /// IsInCharge is a bool?, so a filter on it must compare with == true; a plain if
        /// (IsInCharge) does not compile, and a null value matches neither true nor false.
        /// </summary>
        public bool? IsInCharge { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public Guid UserId_FK { get; set; }
        public string UserName { get; set; }
        public const string PropertyNameAssessGroup_FK = "AssessGroup_FK";
        public const string PropertyNameIsInCharge = "IsInCharge";
        public const string PropertyNameUserId_FK = "UserId_FK";
    }
}
