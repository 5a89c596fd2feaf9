using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OABusiTripApply
    {
        public string ApplyReason { get; set; }
        /// <summary>
        /// Text here, whereas OABorrowMoney.BorrowMoney is decimal, so arithmetic needs a parse
        /// first.
        /// </summary>
        public string BorrowMoney { get; set; }
        public string BusiTripTitle { get; set; }
        public string ConnectPhone { get; set; }
        public Guid OABusiTripApplyOID { get; set; }
        public string SubPjtName { get; set; }
        public string TripAddr { get; set; }
        public string TripType { get; set; }
    }
}
