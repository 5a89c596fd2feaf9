/*
 * Holds a node of activities with a name, a page and an order. ParentId and IsToplevel place the
 * node in a tree.
 */
using System;

namespace ZalraRen.Data
{
    public class TEntityActivity
    {
        public string FuncPage { get; set; }
        public string Name { get; set; }
        public int? OrderNo { get; set; }
        /// <summary>
        /// ParentId is a non-nullable Guid, so a node with no parent set reads Guid.Empty.
        /// </summary>
        public Guid ParentId { get; set; }
        public Guid TEntityActivityOID { get; set; }
        /// <summary>
        /// The three constants hold the names of the bool? properties below.
        /// </summary>
        public const string PropertyNameIsToplevel = "IsToplevel";
        public const string PropertyNameTEntityActivity_ActiveFlag = "TEntityActivity_ActiveFlag";
        public const string PropertyNameTEntityActivity_Flag = "TEntityActivity_Flag";
        public bool? IsToplevel { get; set; }
        public bool? TEntityActivity_ActiveFlag { get; set; }
        public bool? TEntityActivity_Flag { get; set; }
    }
}
