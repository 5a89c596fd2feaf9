using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin07Bll : IBaseBll<PartyJoin07>
    {
    }

    /// <summary>
    /// Only the inherited BaseBll operations; this class adds no queries.
    /// </summary>
    public class PartyJoin07Bll : BaseBll<PartyJoin07>, IPartyJoin07Bll
    {
    }
}
