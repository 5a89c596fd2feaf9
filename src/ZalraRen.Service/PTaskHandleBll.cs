using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPTaskHandleBll : IBaseBll<PTaskHandle>
    {
    }

    public class PTaskHandleBll : BaseBll<PTaskHandle>, IPTaskHandleBll
    {
    }
}
