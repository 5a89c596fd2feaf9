/*
 * Adds a keyword grid query over TDic rows, optionally narrowed to one category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITDicBll : IBaseBll<TDic>
    {
        IList<TDic> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string TCategory_Fk);
    }

    public class TDicBll : BaseBll<TDic>, ITDicBll
    {
        /// <summary>The rows with the keywords, of the TCategory_Fk given (all when it is empty).</summary>
        public IList<TDic> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string TCategory_Fk)
        {
            var f = KeyWords(keywords);
            // Null or empty TCategory_Fk applies no category filter; a non-GUID value throws from
            // Guid.Parse.
            if (!string.IsNullOrEmpty(TCategory_Fk)) f.And("x.TCategory_Fk.id = :fk", "fk", Guid.Parse(TCategory_Fk));
            return Find(ref jqgridparam, true, f);
        }
    }
}
