using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin13Bll : IBaseBll<PartyJoin13>
    {
    }

    public class PartyJoin13Bll : BaseBll<PartyJoin13>, IPartyJoin13Bll
    {
    }
}
