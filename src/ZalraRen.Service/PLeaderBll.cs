using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPLeaderBll : IBaseBll<PLeader>
    {
    }

    public class PLeaderBll : BaseBll<PLeader>, IPLeaderBll
    {
    }
}
