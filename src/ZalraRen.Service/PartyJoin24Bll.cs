/*
 * Gives PartyJoin24 the inherited BaseBll data operations through an interface and adds no
 * members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin24Bll : IBaseBll<PartyJoin24>
    {
    }

    public class PartyJoin24Bll : BaseBll<PartyJoin24>, IPartyJoin24Bll
    {
    }
}
