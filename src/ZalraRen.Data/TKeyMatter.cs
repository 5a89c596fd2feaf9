/*
 * Holds a matter with a type and content, tied to its source by the string FromID, with a creator,
 * a creation time and two flags.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TKeyMatter
    {
        public string FromID { get; set; }
        public string MatterContent { get; set; }
        public string MatterType { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public bool? TKeyMatter_ActiveFlag { get; set; }
        public bool? TKeyMatter_Flag { get; set; }
        public Guid TKeyMatterOID { get; set; }
    }
}
