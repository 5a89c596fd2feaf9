using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITCategoryBll : IBaseBll<TCategory>
    {
    }

    public class TCategoryBll : BaseBll<TCategory>, ITCategoryBll
    {
    }
}
