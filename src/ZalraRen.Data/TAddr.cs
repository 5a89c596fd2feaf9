/*
 * Holds one address entry: a code, a name, its own Guid and a parent Guid.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZalraRen.Data
{
    public class TAddr
    {
        public string AddrCode { get; set; }
        public string AddrName { get; set; }
        public Guid ParentId { get; set; }
        public Guid TAddrOID { get; set; }
    }
}
