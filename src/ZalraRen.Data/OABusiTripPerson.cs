using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OABusiTripPerson
    {
        /// <summary>
        /// AccountMoney is a nullable decimal, so null and zero are distinct states.
        /// </summary>
        public decimal? AccountMoney { get; set; }
        public string BillCheckLevel { get; set; }
        public string CON_JOB_TITLE { get; set; }
        public string DivisionLeader { get; set; }
        public OABusiTripApply OABusiTripApply_FK { get; set; }
        public bool? OABusiTripPerson_ActiveFlag { get; set; }
        public bool? OABusiTripPerson_Flag { get; set; }
        public Guid OABusiTripPersonOID { get; set; }
        public string PersonDeptName { get; set; }
        public string PersonDivistionOID { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// UserOID holds the person's id as a string, unlike the Guid keys elsewhere in this class.
        /// </summary>
        public string UserOID { get; set; }
    }
}
