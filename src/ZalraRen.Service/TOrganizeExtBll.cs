using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITOrganizeExtBll : IBaseBll<TOrganizeExt>
    {
    }

    public class TOrganizeExtBll : BaseBll<TOrganizeExt>, ITOrganizeExtBll
    {
    }
}
