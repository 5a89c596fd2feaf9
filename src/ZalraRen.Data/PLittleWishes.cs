/*
 * Holds one wish entry as auto-properties: title and content, solution text with the solving
 * user's Guid, visibility, pinning and solved flags, an integer status code, a view counter, and
 * workflow flags. Seven constants give property names as strings for code that refers to
 * properties by name.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class PLittleWishes
    {
        public string Backup1 { get; set; }
        public string Backup2 { get; set; }
        public string Backup3 { get; set; }
        public string Backup4 { get; set; }
        public string Backup5 { get; set; }
        public bool? DelFlag { get; set; }
        public DateTime? EditDate { get; set; }
        public Guid EditUserId { get; set; }
        public int? IDN { get; set; }
        public bool? IsChecked { get; set; }
        public bool? IsFlowEnd { get; set; }
        public bool? IsPublic { get; set; }
        /// <summary>
        /// Stored independently of PLittleWishesStatus and SolveContent, and nothing here keeps the
        /// flag and the status code in step.
        /// </summary>
        public bool? IsSolved { get; set; }
        public bool? IsTemp { get; set; }
        public bool? IsTop { get; set; }
        public bool? IsValid { get; set; }
        public int? OrderNo { get; set; }
        public string PLittleWishesContent { get; set; }
        public Guid PLittleWishesOID { get; set; }
        /// <summary>
        /// An integer code next to the string Status field; the two are separate and neither is
        /// derived from the other.
        /// </summary>
        public int? PLittleWishesStatus { get; set; }
        public int? PV { get; set; }
        public string SolveContent { get; set; }
        /// <summary>
        /// Non-nullable, so it cannot be null even before any solver is recorded.
        /// </summary>
        public Guid SolveUserOID { get; set; }
        public bool? StartFlowFlag { get; set; }
        public string Status { get; set; }
        public Guid Sys_Creater { get; set; }
        public DateTime? Sys_CreateTime { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Each constant repeats its property's name as a literal and must change together with
        /// that property.
        /// </summary>
        public const string PropertyNameIsPublic = "IsPublic";
        public const string PropertyNameIsSolved = "IsSolved";
        public const string PropertyNameIsTop = "IsTop";
        public const string PropertyNamePLittleWishesStatus = "PLittleWishesStatus";
        public const string PropertyNameSys_CreateTime = "Sys_CreateTime";
        public const string PropertyNameSys_Creater = "Sys_Creater";
        public const string PropertyNameTitle = "Title";
    }
}
