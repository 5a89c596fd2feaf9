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
        IList<TRole> FindRolesByUserOID(string tUserOID, string roleTypeCode, string delFlag);
    }

    public class TRoleUserMapBll : BaseBll<TRoleUserMap>, ITRoleUserMapBll
    {
        public IList<TRoleUserMap> FindListByFKTUser_FkKeys(ref JqGridParam jqgridparam, string tUserOID)
        {
            return FindListByFK(ref jqgridparam, "TUser_Fk", tUserOID);
        }

        /// <summary>The user's roles of a role type (TRole.RoleTypeCode), whose map's DelFlag is the given one ("0" = not deleted).</summary>
        public IList<TRole> FindRolesByUserOID(string tUserOID, string roleTypeCode, string delFlag)
        {
            return Session.CreateQuery("select m.TRole_Fk from TRoleUserMap m where m.TUser_Fk.id = :u and m.TRole_Fk.RoleTypeCode = :t and coalesce(m.DelFlag, false) = :d")
                .SetParameter("u", Guid.Parse(tUserOID)).SetParameter("t", int.Parse(roleTypeCode)).SetParameter("d", delFlag == "1").List<TRole>();
        }
    }
}
