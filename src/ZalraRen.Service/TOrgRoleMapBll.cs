using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITOrgRoleMapBll : IBaseBll<TOrgRoleMap>
    {
    }

    public class TOrgRoleMapBll : BaseBll<TOrgRoleMap>, ITOrgRoleMapBll
    {
    }
}
