using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin15Bll : IBaseBll<PartyJoin15>
    {
    }

    public class PartyJoin15Bll : BaseBll<PartyJoin15>, IPartyJoin15Bll
    {
    }
}
