/*
 * Describes one attached file: name, paths, type, versions, drawing and signing strings, the
 * entity Guids it belongs to, uploader and upload date, optional raw content bytes, and flags.
 * Constants name two of the properties.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TAppendixFile
    {
        public string AppendixFileName { get; set; }
        public string DestDilePath { get; set; }
        public string DrawingArea { get; set; }
        public string DrawingAreaAddNum { get; set; }
        public string DrawingScale { get; set; }
        public Guid Entity { get; set; }
        public Guid EntityType { get; set; }
        /// <summary>
        /// FileContent can hold the file bytes directly, next to the FilePath strings; the class
        /// does not require either to be set or keep them consistent.
        /// </summary>
        public byte[] FileContent { get; set; }
        public string FilePath { get; set; }
        public string FileType { get; set; }
        public string FileVersion { get; set; }
        public bool? IsMain { get; set; }
        /// <summary>
        /// IsTemp is a nullable int here, not the nullable bool used in the other classes, so code
        /// shared across types cannot treat it the same way.
        /// </summary>
        public int? IsTemp { get; set; }
        public bool? IsValid { get; set; }
        public string SignSignCoordate { get; set; }
        public string SubFileVersion { get; set; }
        public string SubFjType { get; set; }
        public string SubPjtId { get; set; }
        public bool? TAppendixFile_ActiveFlag { get; set; }
        public bool? TAppendixFile_Flag { get; set; }
        public Guid TAppendixFileOID { get; set; }
        public DateTime? UploadDate { get; set; }
        public Guid UploadUser { get; set; }
        /// <summary>
        /// These constants must equal the property names; renaming a property does not update its
        /// constant.
        /// </summary>
        public const string PropertyNameAppendixFileName = "AppendixFileName";
        public const string PropertyNameEntity = "Entity";
    }
}
