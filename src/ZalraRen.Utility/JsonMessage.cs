namespace ZalraRen.Utility
{
    /// <summary>The answer of a form action; ToString gives it as JSON.</summary>
    public class JsonMessage
    {
        public bool Success { get; set; }
        public string Code { get; set; }
        public string Message { get; set; }

        public override string ToString()
        {
            return JsonHelper.ToJson(this);
        }
    }
}
