using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITRoleBll : IBaseBll<TRole>
    {
        IList<TRole> FindTRoleListByTUser(Guid tUserOID);
    }

    public class TRoleBll : BaseBll<TRole>, ITRoleBll
    {
        /// <summary>The roles the user belongs to (TRoleUserMap).</summary>
        public IList<TRole> FindTRoleListByTUser(Guid tUserOID)
        {
            return Session.CreateQuery("select m.TRole_Fk from TRoleUserMap m where m.TUser_Fk.id = :u and (m.DelFlag is null or m.DelFlag = false)")
                .SetParameter("u", tUserOID).List<TRole>();
        }
    }
}
