/*
 * Pages through the material rows that match the keywords, optionally limited to one material
 * definition through the PJ_Information_FK association.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin_InformationSubBll : IBaseBll<PartyJoin_InformationSub>
    {
        IList<PartyJoin_InformationSub> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string PJ_Information_FK);
    }

    public class PartyJoin_InformationSubBll : BaseBll<PartyJoin_InformationSub>, IPartyJoin_InformationSubBll
    {
        /// <summary>The rows with the keywords, of the parent (PJ_Information_FK) when given.</summary>
        public IList<PartyJoin_InformationSub> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string PJ_Information_FK)
        {
            var f = KeyWords(keywords);
            // The filter uses the associated definition's id; an empty PJ_Information_FK lists the
            // rows of every definition, and a malformed value makes Guid.Parse throw.
            if (!string.IsNullOrEmpty(PJ_Information_FK)) f.And("x.PJ_Information_FK.id = :fk", "fk", Guid.Parse(PJ_Information_FK));
            return Find(ref jqgridparam, true, f);
        }
    }
}
