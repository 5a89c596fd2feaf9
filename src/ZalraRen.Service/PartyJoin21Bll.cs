using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin21Bll : IBaseBll<PartyJoin21>
    {
    }

    public class PartyJoin21Bll : BaseBll<PartyJoin21>, IPartyJoin21Bll
    {
    }
}
