using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_SealBll : IBaseBll<OA_Seal>
    {
        IList<OA_Seal> FindListRelativeMySelf(ref JqGridParam jqgridparam, string userId, string adminRoleId, string keywords);
    }

    public class OA_SealBll : BaseBll<OA_Seal>, IOA_SealBll
    {
        /// <summary>
        /// The seal requests with the keywords: all of them for a member of the admin role, else those the user
        /// applied for or has a work item of.
        /// </summary>
        public IList<OA_Seal> FindListRelativeMySelf(ref JqGridParam jqgridparam, string userId, string adminRoleId, string keywords)
        {
            var me = Guid.Parse(userId);
            var f = KeyWords(keywords);
            bool admin = !string.IsNullOrEmpty(adminRoleId) && Convert.ToInt64(Session.CreateQuery("select count(*) from TRoleUserMap m where m.TUser_Fk.id = :me and m.TRole_Fk.id = :role")
                .SetParameter("me", me).SetParameter("role", Guid.Parse(adminRoleId)).UniqueResult()) > 0;
            if (!admin)
                f.And("(x.SealUserOID = :me or x.Sys_Creater = :me or x.OA_SealOID in (select w.Entity from TEntityWorkItem w where w.OpePerson = :me and w.EntityType.EntityTypeCode = 'OA_Seal'))", "me", me);
            return Find(ref jqgridparam, true, f);
        }
    }
}
