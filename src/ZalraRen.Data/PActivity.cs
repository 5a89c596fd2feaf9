using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PActivity
    {
        public string ActivityAdd { get; set; }
        public string ActivityName { get; set; }
        public string ActivityTheme { get; set; }
        public string ActivityType { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        /// <summary>
        /// BadHit, GoodHit and HitRate are separate nullable ints, and nothing here derives HitRate
        /// from the hit counts.
        /// </summary>
        public int? BadHit { get; set; }
        public bool? CanComment { get; set; }
        public Guid CompanyID { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        /// <summary>
        /// StartSignUpTime and FinishSignUpTime are both nullable. No order is enforced between
        /// them, or against PlanStartTime.
        /// </summary>
        public DateTime? FinishSignUpTime { get; set; }
        public int? GoodHit { get; set; }
        public int? HitRate { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsPublic { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsTop { get; set; }
        public bool? IsValid { get; set; }
        /// <summary>
        /// LimitCount is a stored int?, and the class does not count sign-ups against it.
        /// </summary>
        public int? LimitCount { get; set; }
        public string NewsName { get; set; }
        public int? OrderNo { get; set; }
        public Guid OrgID { get; set; }
        public string OrgName { get; set; }
        public Guid PActivityOID { get; set; }
        public DateTime? PlanFinishTime { get; set; }
        public DateTime? PlanStartTime { get; set; }
        /// <summary>
        /// PNews_FK is an optional Guid link, so an activity may have no news record; NewsName is
        /// separate text beside it.
        /// </summary>
        public Guid? PNews_FK { get; set; }
        /// <summary>
        /// Presenter and Recorder each pair display text with a nullable Guid id, and the id may be
        /// absent even when the name is set.
        /// </summary>
        public string Presenter { get; set; }
        public Guid? PresenterID { get; set; }
        public int? PV { get; set; }
        public DateTime? RealFinishTime { get; set; }
        /// <summary>
        /// RealScore and Score are independent nullable ints.
        /// </summary>
        public int? RealScore { get; set; }
        public DateTime? RealStartTime { get; set; }
        public string Recorder { get; set; }
        public Guid? RecorderID { get; set; }
        public int? Score { get; set; }
        public bool? StartFlowFlag { get; set; }
        public DateTime? StartSignUpTime { get; set; }
        public string Status { get; set; }
        public Guid? Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string Thumb { get; set; }
        /// <summary>
        /// Constant text must match the property name exactly. C# inlines const values into
        /// callers, so any change needs those callers rebuilt.
        /// </summary>
        public const string PropertyNameActivityAdd = "ActivityAdd";
        public const string PropertyNameActivityName = "ActivityName";
        public const string PropertyNameActivityType = "ActivityType";
        public const string PropertyNameCompanyID = "CompanyID";
        public const string PropertyNameIsPublic = "IsPublic";
        public const string PropertyNameIsTop = "IsTop";
        public const string PropertyNameOrgID = "OrgID";
        public const string PropertyNamePlanStartTime = "PlanStartTime";
        public const string PropertyNameSys_CreateTime = "Sys_CreateTime";
    }
}
