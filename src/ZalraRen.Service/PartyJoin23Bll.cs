/*
 * Gives PartyJoin23 the inherited BaseBll data operations through an interface and adds no
 * members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin23Bll : IBaseBll<PartyJoin23>
    {
    }

    public class PartyJoin23Bll : BaseBll<PartyJoin23>, IPartyJoin23Bll
    {
    }
}
