/*
 * Holds a personal and training record as plain settable properties. It covers birth, education,
 * post and key dates, and a training block with place, content, type, organizing unit, start and
 * finish dates, day count and check result. It also holds a party opinion and a personal summary,
 * each with its own time. It has no logic or constants.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PartyJoin07
    {
        public DateTime? ApplyJoinPartyTime { get; set; }
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public DateTime? CalendarBirth { get; set; }
        public bool? DelFlag { get; set; }
        /// <summary>
        /// Edication is spelled this way in code, unlike Education in PartyJoin14; string
        /// references must use the exact spelling of each class.
        /// </summary>
        public string Edication { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public DateTime? FinishTime { get; set; }
        public bool? Gender { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFinished { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public DateTime? JoinWorkTime { get; set; }
        public DateTime? JoinYouthLeagueTime { get; set; }
        public int? OrderNo { get; set; }
        public DateTime? PartyActivistsTime { get; set; }
        public Guid PartyJoin07OID { get; set; }
        public string PartyOpinion { get; set; }
        public DateTime? PartyOpinionTime { get; set; }
        /// <summary>
        /// PartyPersonID and PartyPersonName are set independently; the name is not derived from
        /// the Guid.
        /// </summary>
        public Guid PartyPersonID { get; set; }
        public string PartyPersonName { get; set; }
        public string PersonalSummary { get; set; }
        /// <summary>
        /// PartyOpinionTime and PersonalSummaryTime are not set automatically when PartyOpinion or
        /// PersonalSummary change.
        /// </summary>
        public DateTime? PersonalSummaryTime { get; set; }
        public string Post { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string TrainAdd { get; set; }
        public string TrainCheckResult { get; set; }
        public string TrainContent { get; set; }
        /// <summary>
        /// TrainDay is an int? kept apart from TrainStartDate and TrainFinishDate; it is not
        /// computed from them, so a start and finish three days apart can sit beside any TrainDay
        /// value, including null.
        /// </summary>
        public int? TrainDay { get; set; }
        public DateTime? TrainFinishDate { get; set; }
        public string TrainOrgUnit { get; set; }
        public DateTime? TrainStartDate { get; set; }
        public string TrainType { get; set; }
        public Guid UserID { get; set; }
        public string UserName { get; set; }
    }
}
