/*
 * Queries organization-to-role mappings for grids. One method looks rows up by role through the
 * base FK helper, naming the property as the string TRole_Fk. The other method adds optional
 * organization and role conditions to the keyword filter before a single Find.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITOrgRoleMapBll : IBaseBll<TOrgRoleMap>
    {
        IList<TOrgRoleMap> FindListByFKTRole_FkKeys(ref JqGridParam jqgridparam, string tRoleOID);
        IList<TOrgRoleMap> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string tOrganize_Fk, string tRole_Fk);
    }

    public class TOrgRoleMapBll : BaseBll<TOrgRoleMap>, ITOrgRoleMapBll
    {
        public IList<TOrgRoleMap> FindListByFKTRole_FkKeys(ref JqGridParam jqgridparam, string tRoleOID)
        {
            return FindListByFK(ref jqgridparam, "TRole_Fk", tRoleOID);
        }

        /// <summary>The mappings of an organization and/or a role (each when given), with the keywords.</summary>
        public IList<TOrgRoleMap> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string tOrganize_Fk, string tRole_Fk)
        {
            var f = KeyWords(keywords);
            // Each condition is added only for a non-empty id, so both empty gives just the
            // keyword matches. A malformed GUID throws FormatException from Guid.Parse.
            if (!string.IsNullOrEmpty(tOrganize_Fk)) f.And("x.TOrganize_Fk.id = :org", "org", Guid.Parse(tOrganize_Fk));
            if (!string.IsNullOrEmpty(tRole_Fk)) f.And("x.TRole_Fk.id = :role", "role", Guid.Parse(tRole_Fk));
            return Find(ref jqgridparam, true, f);
        }
    }
}
