using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin29Bll : IBaseBll<PartyJoin29>
    {
    }

    public class PartyJoin29Bll : BaseBll<PartyJoin29>, IPartyJoin29Bll
    {
    }
}
