using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITDicCfgBll : IBaseBll<TDicCfg>
    {
        IList<TDicCfg> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string TDataDictionary_Fk);
        string getDicNamebyCode(string dicCode, string value);
    }

    public class TDicCfgBll : BaseBll<TDicCfg>, ITDicCfgBll
    {
        /// <summary>The rows with the keywords, of the TDataDictionary_Fk given (all when it is empty).</summary>
        public IList<TDicCfg> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string TDataDictionary_Fk)
        {
            var f = KeyWords(keywords);
            if (!string.IsNullOrEmpty(TDataDictionary_Fk)) f.And("x.TDataDictionary_Fk.id = :fk", "fk", Guid.Parse(TDataDictionary_Fk));
            return Find(ref jqgridparam, true, f);
        }
        /// <summary>
        /// The label of a code: the dictionary configured for the table field dicCode (TableFieldName),
        /// and in it the item whose Code is value; the value itself when none is configured.
        /// </summary>
        public string getDicNamebyCode(string dicCode, string value)
        {
            var name = Session.CreateQuery("select d.FullName from TDicCfg c, TDataDictionaryDetail d " +
                "where c.TableFieldName = :field and d.DataDictionary_Fk.id = c.TDataDictionary_Fk.id and d.Code = :code")
                .SetParameter("field", dicCode).SetParameter("code", value).SetMaxResults(1).UniqueResult<string>();
            return name ?? value;
        }
    }
}
