using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin17Bll : IBaseBll<PartyJoin17>
    {
    }

    public class PartyJoin17Bll : BaseBll<PartyJoin17>, IPartyJoin17Bll
    {
    }
}
