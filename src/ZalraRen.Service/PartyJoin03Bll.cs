using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin03Bll : IBaseBll<PartyJoin03>
    {
    }

    /// <summary>
    /// Only the inherited BaseBll operations; this class adds no queries.
    /// </summary>
    public class PartyJoin03Bll : BaseBll<PartyJoin03>, IPartyJoin03Bll
    {
    }
}
