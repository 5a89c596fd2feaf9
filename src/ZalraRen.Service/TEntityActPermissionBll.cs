using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITEntityActPermissionBll : IBaseBll<TEntityActPermission>
    {
    }

    public class TEntityActPermissionBll : BaseBll<TEntityActPermission>, ITEntityActPermissionBll
    {
    }
}
