using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin_InformationSubBll : IBaseBll<PartyJoin_InformationSub>
    {
    }

    public class PartyJoin_InformationSubBll : BaseBll<PartyJoin_InformationSub>, IPartyJoin_InformationSubBll
    {
    }
}
