/*
 * Holds one feedback entry as plain auto-properties with no behavior: attendance flags, a score
 * pair, location text, and Guid links to a user and an entity. The string constants at the end
 * repeat five property names as literals for code that refers to properties by name.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PFeedback
    {
        public string AddName { get; set; }
        public string Address { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        /// <summary>
        /// Nullable, so a missing check-in time stays null rather than taking the DateTime default.
        /// </summary>
        public DateTime? CheckInTime { get; set; }
        public bool? DelFlag { get; set; }
        public string DomainName { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public Guid Entity { get; set; }
        public Guid EntityType { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        /// <summary>
        /// A nullable bool has three states, and null is distinct from false, so readers must
        /// decide how to treat an unset flag.
        /// </summary>
        public bool? IsJoined { get; set; }
        public bool? IsLate { get; set; }
        public bool? IsLeave { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string LatLon { get; set; }
        public string LeaveReason { get; set; }
        public int? OrderNo { get; set; }
        public Guid OrgID { get; set; }
        public string OrgName { get; set; }
        public Guid PFeedbackOID { get; set; }
        /// <summary>
        /// Scores here are whole numbers, unlike the double scores in sibling classes such as
        /// PFile.
        /// </summary>
        public int? RealScore { get; set; }
        public int? Score { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public Guid UserID { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Each constant is a literal copy of a property name, so renaming the property does not
        /// update it and both must change together.
        /// </summary>
        public const string PropertyNameDomainName = "DomainName";
        public const string PropertyNameEntity = "Entity";
        public const string PropertyNameEntityType = "EntityType";
        public const string PropertyNameIsJoined = "IsJoined";
        public const string PropertyNameUserID = "UserID";
    }
}
