using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin_UserMapBll : IBaseBll<PartyJoin_UserMap>
    {
    }

    public class PartyJoin_UserMapBll : BaseBll<PartyJoin_UserMap>, IPartyJoin_UserMapBll
    {
    }
}
