/*
 * Gives PartyJoin_Entity the inherited BaseBll data operations through an interface and adds no
 * members of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin_EntityBll : IBaseBll<PartyJoin_Entity>
    {
    }

    public class PartyJoin_EntityBll : BaseBll<PartyJoin_Entity>, IPartyJoin_EntityBll
    {
    }
}
