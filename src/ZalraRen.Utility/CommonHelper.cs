using System;
using System.Diagnostics;

namespace ZalraRen.Utility
{
    public static class CommonHelper
    {
        public static Stopwatch TimerStart()
        {
            return Stopwatch.StartNew();
        }

        /// <summary>The elapsed time of the watch, in milliseconds, as the grids show it.</summary>
        public static string TimerEnd(Stopwatch watch)
        {
            watch.Stop();
            return watch.ElapsedMilliseconds + " 毫秒";
        }

        /// <summary>Writes the elapsed time of the watch and what was done to the trace (the request's timing log).</summary>
        public static void WritenTimeInfo(Stopwatch watch, string info)
        {
            Trace.WriteLine(TimerEnd(watch) + " " + info);
        }

        public static string GetGuid
        {
            get { return Guid.NewGuid().ToString(); }
        }

        public static Guid GetEmptyGuid
        {
            get { return Guid.Empty; }
        }

        /// <summary>The extensions the web server runs as pages or handlers, or keeps as its settings: an upload saved
        /// under the web root with one of them could be run by a request, so uploads refuse them.</summary>
        public static bool IsServerScript(string fileExtension)
        {
            string ext = (fileExtension ?? "").Split(':')[0].Trim().TrimEnd('.', ' ').ToLowerInvariant();
            return Array.IndexOf(ServerScripts, ext) >= 0;
        }

        private static readonly string[] ServerScripts = { ".aspx", ".asmx", ".ashx", ".asax", ".ascx", ".axd", ".svc", ".soap", ".rem", ".xamlx",
            ".master", ".cshtml", ".vbhtml", ".config", ".asp", ".asa", ".cer", ".cdx", ".shtml", ".shtm", ".stm" };
    }
}
