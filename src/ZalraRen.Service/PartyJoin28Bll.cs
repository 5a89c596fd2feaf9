/*
 * Gives PartyJoin28 the inherited BaseBll data operations through an interface and adds no
 * members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin28Bll : IBaseBll<PartyJoin28>
    {
    }

    public class PartyJoin28Bll : BaseBll<PartyJoin28>, IPartyJoin28Bll
    {
    }
}
