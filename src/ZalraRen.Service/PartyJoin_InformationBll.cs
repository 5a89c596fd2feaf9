using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin_InformationBll : IBaseBll<PartyJoin_Information>
    {
    }

    public class PartyJoin_InformationBll : BaseBll<PartyJoin_Information>, IPartyJoin_InformationBll
    {
    }
}
