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
    }
}
