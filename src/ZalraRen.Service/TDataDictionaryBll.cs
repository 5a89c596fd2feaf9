using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITDataDictionaryBll : IBaseBll<TDataDictionary>
    {
        TDataDictionary AssignValue(TDataDictionary source, TDataDictionary target);
    }

    public class TDataDictionaryBll : BaseBll<TDataDictionary>, ITDataDictionaryBll
    {
        /// <summary>The dictionary with the id; for the empty id (the parent of a top-level dictionary) a blank one, so its form shows no parent name.</summary>
        public override TDataDictionary FindEntityByGet(object id)
        {
            return Guid.Empty.Equals(id) ? new TDataDictionary() : base.FindEntityByGet(id);
        }

        /// <summary>Copies the values of every property but the id from source onto target, and returns target.</summary>
        public TDataDictionary AssignValue(TDataDictionary source, TDataDictionary target)
        {
            foreach (var p in typeof(TDataDictionary).GetProperties())
                if (p.CanRead && p.CanWrite && p != IdProperty) p.SetValue(target, p.GetValue(source));
            return target;
        }
    }
}
