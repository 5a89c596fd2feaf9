/*
 * Holds one log message with its date, keyed by LogId.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TLogDetails
    {
        /// <summary>
        /// LogDate is not nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime LogDate { get; set; }
        [Key]
        public Guid LogId { get; set; }
        public string Message { get; set; }
    }
}
