using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITDataDictionaryDetailBll : IBaseBll<TDataDictionaryDetail>
    {
        TDataDictionaryDetail AssignValue(TDataDictionaryDetail source, TDataDictionaryDetail target);
        List<TDataDictionaryDetail> GetDataDictionaryDetailList(string DataDictionaryId);
        List<TDataDictionaryDetail> GetDataDictionaryDetailListByCode(string Code);
    }

    public class TDataDictionaryDetailBll : BaseBll<TDataDictionaryDetail>, ITDataDictionaryDetailBll
    {
        /// <summary>Copies the values of every property but the id from source onto target, and returns target.</summary>
        public TDataDictionaryDetail AssignValue(TDataDictionaryDetail source, TDataDictionaryDetail target)
        {
            foreach (var p in typeof(TDataDictionaryDetail).GetProperties())
                if (p.CanRead && p.CanWrite && p != IdProperty) p.SetValue(target, p.GetValue(source));
            return target;
        }

        /// <summary>The items of a dictionary, by SortCode.</summary>
        public List<TDataDictionaryDetail> GetDataDictionaryDetailList(string DataDictionaryId)
        {
            return FindListByPropertyHql(new[] { TDataDictionaryDetail.PropertyNameDataDictionary_Fk }, new[] { DataDictionaryId }, new[] { "=" }, "SortCode").ToList();
        }

        /// <summary>The items of the dictionary whose Code is given, by SortCode.</summary>
        public List<TDataDictionaryDetail> GetDataDictionaryDetailListByCode(string Code)
        {
            return Session.CreateQuery("from TDataDictionaryDetail x where x.DataDictionary_Fk.Code = :code order by x.SortCode")
                .SetParameter("code", Code).List<TDataDictionaryDetail>().ToList();
        }
    }
}
