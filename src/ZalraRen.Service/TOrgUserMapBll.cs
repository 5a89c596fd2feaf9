using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITOrgUserMapBll : IBaseBll<TOrgUserMap>
    {
        IList<TOrgUserMap> FindListByFKTUser_FkKeys(ref JqGridParam jqgridparam, string tUserOID);
    }

    public class TOrgUserMapBll : BaseBll<TOrgUserMap>, ITOrgUserMapBll
    {
        public IList<TOrgUserMap> FindListByFKTUser_FkKeys(ref JqGridParam jqgridparam, string tUserOID)
        {
            return FindListByFK(ref jqgridparam, "TUser_Fk", tUserOID);
        }
    }
}
