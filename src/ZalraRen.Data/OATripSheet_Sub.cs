using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OATripSheet_Sub
    {
        public string backup1 { get; set; }
        public DateTime? BeginDate { get; set; }
        public string DeptName { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// The fee and subsidy fields are non-nullable decimals, so an untouched field counts as 0
        /// in any sum.
        /// </summary>
        public decimal FoodSubside { get; set; }
        public string FromAddress { get; set; }
        /// <summary>
        /// IsPlan is an int?, not a bool?, so it can hold more than two values.
        /// </summary>
        public int? IsPlan { get; set; }
        public OATripSheet OATripSheet_FK { get; set; }
        public Guid OATripSheet_SubOID { get; set; }
        public decimal OfficeFee { get; set; }
        public decimal OilFee { get; set; }
        public decimal OtherFee { get; set; }
        public decimal RoadFee { get; set; }
        public decimal StayFee { get; set; }
        /// <summary>
        /// The per-day and per-num counts are nullable ints kept apart from the money fields, and
        /// nothing here multiplies them.
        /// </summary>
        public int? StayPerDay { get; set; }
        public int? StayPerNum { get; set; }
        public decimal SubsideMoney { get; set; }
        public int? TipPerDay { get; set; }
        public int? TipPerNum { get; set; }
        public string ToAddr { get; set; }
        public decimal TrafficSubside { get; set; }
        public string TrafficTool { get; set; }
        public decimal TrifficFee { get; set; }
    }
}
