using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin22Bll : IBaseBll<PartyJoin22>
    {
    }

    public class PartyJoin22Bll : BaseBll<PartyJoin22>, IPartyJoin22Bll
    {
    }
}
