/*
 * Pages through the material definitions that match the keywords, optionally limited to one parent
 * record through the PJ_EntityId association.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin_InformationBll : IBaseBll<PartyJoin_Information>
    {
        IList<PartyJoin_Information> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string PJ_EntityId);
    }

    public class PartyJoin_InformationBll : BaseBll<PartyJoin_Information>, IPartyJoin_InformationBll
    {
        /// <summary>The rows with the keywords, of the parent (PJ_EntityId) when given.</summary>
        public IList<PartyJoin_Information> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string PJ_EntityId)
        {
            var f = KeyWords(keywords);
            // The filter goes through the association's id, so an empty PJ_EntityId lists the rows
            // of every parent, and a non-Guid value makes Guid.Parse throw.
            if (!string.IsNullOrEmpty(PJ_EntityId)) f.And("x.PJ_EntityId.id = :fk", "fk", Guid.Parse(PJ_EntityId));
            return Find(ref jqgridparam, true, f);
        }
    }
}
