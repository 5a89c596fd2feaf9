using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITModuleElementBll : IBaseBll<TModuleElement>
    {
    }

    public class TModuleElementBll : BaseBll<TModuleElement>, ITModuleElementBll
    {
    }
}
