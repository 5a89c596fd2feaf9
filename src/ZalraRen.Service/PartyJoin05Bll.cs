using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin05Bll : IBaseBll<PartyJoin05>
    {
    }

    public class PartyJoin05Bll : BaseBll<PartyJoin05>, IPartyJoin05Bll
    {
    }
}
