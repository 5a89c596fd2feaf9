using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITDicBll : IBaseBll<TDic>
    {
    }

    public class TDicBll : BaseBll<TDic>, ITDicBll
    {
    }
}
