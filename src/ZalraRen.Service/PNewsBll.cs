using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPNewsBll : IBaseBll<PNews>
    {
    }

    public class PNewsBll : BaseBll<PNews>, IPNewsBll
    {
    }
}
