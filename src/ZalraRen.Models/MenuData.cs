namespace ZalraRen.Models
{
    /// <summary>One entry of the home page's menu.</summary>
    public class MenuData
    {
        public string ModuleId { get; set; }
        public string FullName { get; set; }
        public string Icon { get; set; }
        public string Location { get; set; }
        public string ParentId { get; set; }
    }
}
