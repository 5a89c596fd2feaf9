using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin30Bll : IBaseBll<PartyJoin30>
    {
    }

    public class PartyJoin30Bll : BaseBll<PartyJoin30>, IPartyJoin30Bll
    {
    }
}
