/*
 * Holds a personal and training record as plain settable properties. It covers birth date, sex,
 * education, company and job, youth, job, develop and positive dates, and training company,
 * content, form, location, time and result. It also holds organization content and a user
 * submission text. It has no logic. One constant gives the UserID property name.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PartyJoin14
    {
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public DateTime? BePositiveTIme { get; set; }
        public string CompanyAndJob { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? DevelopTime { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public string Education { get; set; }
        public DateTime? FinishTime { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFinished { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public DateTime? JoinJobTime { get; set; }
        public DateTime? JoinYouthTime { get; set; }
        public int? OrderNo { get; set; }
        public string OrgContent { get; set; }
        public Guid PartyJoin14OID { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string Title { get; set; }
        public string TrainCompany { get; set; }
        public string TrainContent { get; set; }
        /// <summary>
        /// TrainForm is an int? with no range or enum here, while the other Train fields are
        /// strings or a date.
        /// </summary>
        public int? TrainForm { get; set; }
        public string TrainLocation { get; set; }
        public string TrainResult { get; set; }
        public DateTime? TrainTime { get; set; }
        public DateTime? UserBirthDate { get; set; }
        public Guid UserID { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// UserSex is a bool?, so it has three states, and null is distinct from false.
        /// </summary>
        public bool? UserSex { get; set; }
        public string UserSubmit { get; set; }
        /// <summary>
        /// Holds the literal name of UserID and has to change with that property.
        /// </summary>
        public const string PropertyNameUserID = "UserID";
    }
}
