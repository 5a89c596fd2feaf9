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
        public int? FoodSubside { get; set; }
        public string FromAddress { get; set; }
        public bool? IsPlan { get; set; }
        public OATripSheet OATripSheet_FK { get; set; }
        public Guid OATripSheet_SubOID { get; set; }
        public int? OfficeFee { get; set; }
        public int? OilFee { get; set; }
        public int? OtherFee { get; set; }
        public decimal? RoadFee { get; set; }
        public int? StayFee { get; set; }
        public string StayPerDay { get; set; }
        public string StayPerNum { get; set; }
        public int? SubsideMoney { get; set; }
        public string TipPerDay { get; set; }
        public string TipPerNum { get; set; }
        public string ToAddr { get; set; }
        public int? TrafficSubside { get; set; }
        public string TrafficTool { get; set; }
        public int? TrifficFee { get; set; }
    }
}
