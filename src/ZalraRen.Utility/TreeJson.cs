using System.Collections.Generic;
using System.Linq;

namespace ZalraRen.Utility
{
    /// <summary>One node of a tree as the tree views load it.</summary>
    public class TreeJsonEntity
    {
        public string id { get; set; }
        public string text { get; set; }
        public string value { get; set; }
        public string parentId { get; set; }
        public string Attribute { get; set; }
        public string AttributeA { get; set; }
        public string AttributeValue { get; set; }
        public bool isexpand { get; set; }
        public bool complete { get; set; }
        public bool hasChildren { get; set; }
        public bool showcheck { get; set; }
        public List<TreeJsonEntity> ChildNodes { get; set; }
    }

    public static class TreeJson
    {
        /// <summary>The nodes as a JSON tree: the roots (whose parent is not among the nodes) with their ChildNodes.</summary>
        public static string TreeToJson(this List<TreeJsonEntity> list)
        {
            var ids = new HashSet<string>(list.Select(n => n.id));
            foreach (var n in list) n.ChildNodes = list.Where(c => c.parentId == n.id && c != n).ToList();
            return JsonHelper.ToJson(list.Where(n => n.parentId == null || !ids.Contains(n.parentId)).ToList());
        }
    }
}
