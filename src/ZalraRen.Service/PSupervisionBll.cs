using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    /// <summary>
    /// Gives PSupervision the inherited BaseBll data operations through an interface and adds no
    /// members.
    /// </summary>
    public interface IPSupervisionBll : IBaseBll<PSupervision>
    {
    }

    public class PSupervisionBll : BaseBll<PSupervision>, IPSupervisionBll
    {
    }
}
