using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin16Bll : IBaseBll<PartyJoin16>
    {
    }

    public class PartyJoin16Bll : BaseBll<PartyJoin16>, IPartyJoin16Bll
    {
    }
}
