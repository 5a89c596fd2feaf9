namespace ZalraRen.Models
{
    /// <summary>A way a work item can go on: the transition's target activity and its condition.</summary>
    public class WfOperationData
    {
        public string ToActDefId { get; set; }
        public string Name { get; set; }
        public string Condition { get; set; }
    }
}
