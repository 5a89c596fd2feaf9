/*
 * Reads organization-to-user mappings. It can look them up by user with or without caller grid
 * state, filter them by organization and user on top of keywords, or list the distinct users
 * mapped to one organization through a direct HQL query on the session.
 */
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
        IList<TOrgUserMap> FindListByFKTUser_FkKeys(string tUserOID);
        IList<TOrgUserMap> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string tOrganize_Fk, string tUser_Fk);
        IList<TUser> FindPersonListForCenternOrg(string tOrganizeOID);
    }

    public class TOrgUserMapBll : BaseBll<TOrgUserMap>, ITOrgUserMapBll
    {
        public IList<TOrgUserMap> FindListByFKTUser_FkKeys(ref JqGridParam jqgridparam, string tUserOID)
        {
            return FindListByFK(ref jqgridparam, "TUser_Fk", tUserOID);
        }
        public IList<TOrgUserMap> FindListByFKTUser_FkKeys(string tUserOID)
        {
            // The grid state is a local, so whatever FindListByFK writes back through ref is
            // discarded and the caller gets only the list.
            var jq = new JqGridParam();
            return FindListByFK(ref jq, "TUser_Fk", tUserOID);
        }

        /// <summary>The assignments of an organization and/or a user (each when given), with the keywords.</summary>
        public IList<TOrgUserMap> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string tOrganize_Fk, string tUser_Fk)
        {
            var f = KeyWords(keywords);
            // Conditions are added only for non-empty ids, and both may apply at once. A value
            // that is not a GUID throws FormatException.
            if (!string.IsNullOrEmpty(tOrganize_Fk)) f.And("x.TOrganize_Fk.id = :org", "org", Guid.Parse(tOrganize_Fk));
            if (!string.IsNullOrEmpty(tUser_Fk)) f.And("x.TUser_Fk.id = :user", "user", Guid.Parse(tUser_Fk));
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The users assigned to the organization.</summary>
        public IList<TUser> FindPersonListForCenternOrg(string tOrganizeOID)
        {
            // distinct lists a user once even when several mappings tie him to the organization. A
            // null DelFlag counts as not deleted, and only true excludes a row. A non-GUID
            // organization id throws FormatException.
            return Session.CreateQuery("select distinct m.TUser_Fk from TOrgUserMap m where m.TOrganize_Fk.id = :org and (m.DelFlag is null or m.DelFlag = false)")
                .SetParameter("org", Guid.Parse(tOrganizeOID)).List<TUser>();
        }
    }
}
