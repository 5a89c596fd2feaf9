using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin01Bll : IBaseBll<PartyJoin01>
    {
    }

    public class PartyJoin01Bll : BaseBll<PartyJoin01>, IPartyJoin01Bll
    {
    }
}
