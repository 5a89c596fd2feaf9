/*
 * Hands out loggers that only carry a name; GetLogger builds a new instance on every call.
 */
namespace ZalraRen.Utility
{
    /// <summary>A logger named after its class.</summary>
    public class LogHelper
    {
        public string Name { get; private set; }
        public LogHelper(string name) { Name = name; }
    }

    public static class LogFactory
    {
        public static LogHelper GetLogger(string name) { return new LogHelper(name); }
    }
}
