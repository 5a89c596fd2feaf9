/*
 * Queries role-to-module mappings for grids. One method looks rows up by role through the base FK
 * helper, naming the property as the string TRole_Fk. The other method adds optional role and
 * module conditions to the keyword filter before a single Find.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITRoleEntityMapBll : IBaseBll<TRoleEntityMap>
    {
        IList<TRoleEntityMap> FindListByFKTRole_FkKeys(ref JqGridParam jqgridparam, string tRoleOID);
        IList<TRoleEntityMap> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string tRole_Fk, string tModule_Fk);
    }

    public class TRoleEntityMapBll : BaseBll<TRoleEntityMap>, ITRoleEntityMapBll
    {
        public IList<TRoleEntityMap> FindListByFKTRole_FkKeys(ref JqGridParam jqgridparam, string tRoleOID)
        {
            return FindListByFK(ref jqgridparam, "TRole_Fk", tRoleOID);
        }

        /// <summary>The menu activities of a role and/or the roles of an activity (each when given), with the keywords.</summary>
        public IList<TRoleEntityMap> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string tRole_Fk, string tModule_Fk)
        {
            var f = KeyWords(keywords);
            // Each condition is added only for a non-empty id, so a role, a module, both or
            // neither can constrain the result. A malformed GUID throws FormatException.
            if (!string.IsNullOrEmpty(tRole_Fk)) f.And("x.TRole_Fk.id = :role", "role", Guid.Parse(tRole_Fk));
            if (!string.IsNullOrEmpty(tModule_Fk)) f.And("x.TModule_Fk.id = :module", "module", Guid.Parse(tModule_Fk));
            return Find(ref jqgridparam, true, f);
        }
    }
}
