using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin11Bll : IBaseBll<PartyJoin11>
    {
    }

    /// <summary>
    /// Only the inherited BaseBll operations; this class adds no queries.
    /// </summary>
    public class PartyJoin11Bll : BaseBll<PartyJoin11>, IPartyJoin11Bll
    {
    }
}
