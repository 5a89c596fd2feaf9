using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITRoleEntityMapBll : IBaseBll<TRoleEntityMap>
    {
    }

    public class TRoleEntityMapBll : BaseBll<TRoleEntityMap>, ITRoleEntityMapBll
    {
    }
}
