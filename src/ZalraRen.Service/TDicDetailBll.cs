using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITDicDetailBll : IBaseBll<TDicDetail>
    {
    }

    public class TDicDetailBll : BaseBll<TDicDetail>, ITDicDetailBll
    {
    }
}
