using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPTaskBll : IBaseBll<PTask>
    {
    }

    public class PTaskBll : BaseBll<PTask>, IPTaskBll
    {
    }
}
