/*
 * Adds one grid query to the generic TModuleElement service. The query narrows the keyword filter
 * to a single module when a module id is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITModuleElementBll : IBaseBll<TModuleElement>
    {
        IList<TModuleElement> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string welraro_Module_Fk);
    }

    public class TModuleElementBll : BaseBll<TModuleElement>, ITModuleElementBll
    {
        /// <summary>The elements of a module (a menu activity) when given, with the keywords.</summary>
        public IList<TModuleElement> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string welraro_Module_Fk)
        {
            var f = KeyWords(keywords);
            // An empty or null module id leaves the keyword filter alone. A non-empty value that
            // is not a GUID makes Guid.Parse throw FormatException before any query runs.
            if (!string.IsNullOrEmpty(welraro_Module_Fk)) f.And("x.Welraro_Module_Fk.id = :module", "module", Guid.Parse(welraro_Module_Fk));
            return Find(ref jqgridparam, true, f);
        }
    }
}
