/*
 * Gives PartyJoin14 the inherited BaseBll data operations through an interface and adds no
 * members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin14Bll : IBaseBll<PartyJoin14>
    {
    }

    public class PartyJoin14Bll : BaseBll<PartyJoin14>, IPartyJoin14Bll
    {
    }
}
