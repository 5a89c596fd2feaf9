namespace ZalraRen.Models
{
    /// <summary>What the error page shows: a message and its code.</summary>
    public class ErrorViewModels
    {
        public ErrorViewModels() { }

        public ErrorViewModels(string message, int code)
        {
            Message = message;
            Code = code;
        }

        public string Message { get; set; }
        public int Code { get; set; }
    }
}
