using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPActivityBll : IBaseBll<PActivity>
    {
    }

    public class PActivityBll : BaseBll<PActivity>, IPActivityBll
    {
    }
}
