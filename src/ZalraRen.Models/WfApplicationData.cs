namespace ZalraRen.Models
{
    /// <summary>The form a work item opens: Url ("~/Area/Controller/Action?k=v&amp;...") and appUrl (the same from the web root).</summary>
    public class WfApplicationData
    {
        public string AppId { get; set; }
        public string Url { get; set; }
        public string appUrl { get; set; }
    }
}
