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
