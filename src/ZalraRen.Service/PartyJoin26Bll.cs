/*
 * Gives PartyJoin26 the inherited BaseBll data operations through an interface and adds no
 * members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin26Bll : IBaseBll<PartyJoin26>
    {
    }

    public class PartyJoin26Bll : BaseBll<PartyJoin26>, IPartyJoin26Bll
    {
    }
}
