using System;
using System.Collections.Generic;

namespace Common.Model
{
    /// <summary>One page of a grid (jqGrid's total, page, records, the time it took, the rows).</summary>
    public class JsonPageResul<T>
    {
        public int total { get; set; }
        public int page { get; set; }
        public int records { get; set; }
        public string costtime { get; set; }
        public IEnumerable<T> rows { get; set; }

        public JsonPageResul(int total, int page, int records, string costtime, IEnumerable<T> rows)
        {
            this.total = total;
            this.page = page;
            this.records = records;
            this.costtime = costtime;
            this.rows = rows;
        }
    }
}
