using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin19Bll : IBaseBll<PartyJoin19>
    {
    }

    public class PartyJoin19Bll : BaseBll<PartyJoin19>, IPartyJoin19Bll
    {
    }
}
