using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITRoleUserMapBll : IBaseBll<TRoleUserMap>
    {
        IList<TRoleUserMap> FindListByFKTUser_FkKeys(ref JqGridParam jqgridparam, string tUserOID);
    }

    public class TRoleUserMapBll : BaseBll<TRoleUserMap>, ITRoleUserMapBll
    {
        public IList<TRoleUserMap> FindListByFKTUser_FkKeys(ref JqGridParam jqgridparam, string tUserOID)
        {
            return FindListByFK(ref jqgridparam, "TUser_Fk", tUserOID);
        }
    }
}
