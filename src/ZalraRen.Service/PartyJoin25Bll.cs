using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin25Bll : IBaseBll<PartyJoin25>
    {
    }

    public class PartyJoin25Bll : BaseBll<PartyJoin25>, IPartyJoin25Bll
    {
    }
}
