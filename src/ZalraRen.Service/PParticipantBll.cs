/*
 * Lists the PParticipant rows of one business record, with keyword filtering, through the base
 * Find.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPParticipantBll : IBaseBll<PParticipant>
    {
        IList<PParticipant> FindParticipantByEntity(ref JqGridParam jqgridparam, string keywords, string entity);
    }

    public class PParticipantBll : BaseBll<PParticipant>, IPParticipantBll
    {
        /// <summary>The participants of one business record (Entity) with the keywords, in their order.</summary>
        public IList<PParticipant> FindParticipantByEntity(ref JqGridParam jqgridparam, string keywords, string entity)
        {
            // entity is required: a null value or a string that is not a Guid makes Guid.Parse
            // throw before the query runs.
            var f = KeyWords(keywords).And("x.Entity = :entity", "entity", Guid.Parse(entity));
            return Find(ref jqgridparam, false, f);
        }
    }
}
