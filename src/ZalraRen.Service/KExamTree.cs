using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalraRen.Service
{
    /// <summary>The question-class, question-type and paper-type trees: a node and everything under it.</summary>
    public static class KExamTree
    {
        /// <summary>
        /// The node whose id is rootId (when there is one) and all its descendants, in the order of all;
        /// with keywords, only those whose name (any of names) contains them.
        /// </summary>
        public static IList<T> Subtree<T, TKey>(IList<T> all, TKey rootId, Func<T, TKey> id, Func<T, TKey> parent, string keywords, params Func<T, string>[] names)
        {
            var ids = new HashSet<TKey> { rootId };
            bool grown = true;
            while (grown)
            {
                grown = false;
                foreach (var n in all)
                    if (!ids.Contains(id(n)) && ids.Contains(parent(n))) { ids.Add(id(n)); grown = true; }
            }
            return all.Where(n => ids.Contains(id(n))
                && (string.IsNullOrEmpty(keywords) || names.Any(f => (f(n) ?? "").Contains(keywords)))).ToList();
        }
    }
}
