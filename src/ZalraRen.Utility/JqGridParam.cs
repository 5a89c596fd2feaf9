namespace ZalraRen.Utility
{
    /// <summary>
    /// jqGrid's paging request (page, rows, sidx, sord, and a search rule) and the figures that the
    /// services write back (total pages, records).
    /// </summary>
    public class JqGridParam
    {
        public int page { get; set; }
        public int rows { get; set; }
        public string sidx { get; set; }
        public string sord { get; set; }
        public int total { get; set; }
        public int records { get; set; }
        public string rule { get; set; }
        public string field { get; set; }
        public string op { get; set; }
        public string data { get; set; }
    }
}
