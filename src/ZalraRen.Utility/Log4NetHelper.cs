using System;

namespace ZalraRen.Utility
{
    /// <summary>Writes errors to the trace log (the web's log4net wrapper).</summary>
    public static class Log4NetHelper
    {
        public static void Error(string message, Exception ex)
        {
            System.Diagnostics.Trace.TraceError(message + ": " + ex);
        }
    }
}
