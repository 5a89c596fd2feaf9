using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IIntranetBll : IBaseBll<Intranet>
    {
    }

    public class IntranetBll : BaseBll<Intranet>, IIntranetBll
    {
    }
}
