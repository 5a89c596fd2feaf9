/*
 * Appends timestamped lines to one log file per local day and creates the folder when needed.
 * Writers in this process take turns on one lock, and an IOException during a write is dropped
 * rather than thrown.
 */
using System;
using System.IO;
using System.Web;

namespace Common.Log
{
    /// <summary>A plain text log: one line per entry in App_Data/Log/yyyyMMdd.log under the web root.</summary>
    public static class Log
    {
        static readonly object sync = new object();

        public static void WriteToLog(string title, string message)
        {
            try
            {
                // Outside ASP.NET hosting the web root is null, so the folder falls back to the
                // application's base directory.
                string folder = Path.Combine(HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Log");
                // The lock keeps appends from concurrent requests from interleaving; it does not
                // coordinate with other processes.
                lock (sync)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd") + ".log"),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + title + " " + message + Environment.NewLine);
                }
            }
            catch (IOException) { }
        }
    }
}
