using System.Collections.Generic;
using System.Linq;

namespace WelraroCloudPlus.Utility
{
    /// <summary>The rows of a grid in jqGrid's answer shape (total, page, records, rows): one page holding them all.</summary>
    public class jqGridHelper<T>
    {
        public IEnumerable<object> rows { get; set; }

        public object jqGridData()
        {
            var list = (rows ?? Enumerable.Empty<object>()).ToList();
            return new { total = 1, page = 1, records = list.Count, rows = list };
        }
    }
}
