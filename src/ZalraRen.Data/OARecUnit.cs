using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class OARecUnit
    {
        public int? IDN { get; set; }
        public bool? OARecUnit_ActiveFlag { get; set; }
        public bool? OARecUnit_Flag { get; set; }
        public Guid OARecUnitOID { get; set; }
        /// <summary>
        /// OrderNo is nullable, so a unit may have no position value to sort on.
        /// </summary>
        public int? OrderNo { get; set; }
        public string RecUnitAddr { get; set; }
        public string RecUnitName { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public const string PropertyNameIDN = "IDN";
        public const string PropertyNameRecUnitName = "RecUnitName";
    }
}
