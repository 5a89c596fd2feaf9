/*
 * Maps a status code to its name.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TEntityWorkItemStatus
    {
        /// <summary>
        /// [Key] makes the string code the primary key, so statuses are found by code, not by a
        /// Guid.
        /// </summary>
        [Key]
        public string EntityWorkItemStatusCode { get; set; }
        public string EntityWorkItemStatusName { get; set; }
    }
}
