/*
 * Adds a keyword grid query over TDicDetail rows, optionally narrowed to one parent TDic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITDicDetailBll : IBaseBll<TDicDetail>
    {
        IList<TDicDetail> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string TDic_Fk);
    }

    public class TDicDetailBll : BaseBll<TDicDetail>, ITDicDetailBll
    {
        /// <summary>The rows with the keywords, of the TDic_Fk given (all when it is empty).</summary>
        public IList<TDicDetail> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string TDic_Fk)
        {
            var f = KeyWords(keywords);
            // Null or empty TDic_Fk applies no parent filter; a non-GUID value throws from
            // Guid.Parse.
            if (!string.IsNullOrEmpty(TDic_Fk)) f.And("x.TDic_Fk.id = :fk", "fk", Guid.Parse(TDic_Fk));
            return Find(ref jqgridparam, true, f);
        }
    }
}
