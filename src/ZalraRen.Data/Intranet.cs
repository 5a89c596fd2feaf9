/*
 * A record keyed by the Guid Id through [Key], with a title, abstract, type, file type and an
 * optional creation time.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class Intranet
    {
        public string Abstract { get; set; }
        public DateTime? CreateTime { get; set; }
        public string FileType { get; set; }
        [Key]
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
    }
}
