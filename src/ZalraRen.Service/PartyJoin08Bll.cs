using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin08Bll : IBaseBll<PartyJoin08>
    {
    }

    public class PartyJoin08Bll : BaseBll<PartyJoin08>, IPartyJoin08Bll
    {
    }
}
