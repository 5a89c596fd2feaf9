/*
 * Records a score and comments for an assessment item within an assessment and an assessment
 * group, for the department given by DepartmentOid. The three _FK fields hold PAssessment,
 * PAssessGroup and PAssessmentItem objects rather than Guids, while DepartmentOid is a plain Guid.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PAssessMentDetail
    {
        public string AssComment { get; set; }
        public PAssessment AssessMent_FK { get; set; }
        [Key]
        public Guid AssessMentDetailOid { get; set; }
        public PAssessGroup AssGroup_FK { get; set; }
        public PAssessmentItem AssItem_FK { get; set; }
        public double? AssScore { get; set; }
        public bool? DelFlag { get; set; }
        public Guid DepartmentOid { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        /// <summary>
        /// IsPartyOrDepart is an int? code, not a bool, and this class does not fix which values it
        /// may take.
        /// </summary>
        public int? IsPartyOrDepart { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public string RequireComment { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid? Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public const string PropertyNameAssItem_FK = "AssItem_FK";
        public const string PropertyNameDepartmentOid = "DepartmentOid";
    }
}
