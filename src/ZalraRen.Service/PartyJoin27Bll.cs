/*
 * Gives PartyJoin27 the inherited BaseBll data operations through an interface and adds no
 * members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin27Bll : IBaseBll<PartyJoin27>
    {
    }

    public class PartyJoin27Bll : BaseBll<PartyJoin27>, IPartyJoin27Bll
    {
    }
}
