using System;
using System.Diagnostics;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Logging
{
    /// <summary>
    /// Local time at the resolution of a Stopwatch instead of the system clock's.
    /// </summary>
    public static class TimeStamp
    {
        private static readonly DateTime start = DateTime.Now;
        private static readonly Stopwatch watch = Stopwatch.StartNew();

        /// <summary>
        /// The local time at the first use plus the time elapsed since.
        /// </summary>
        public static DateTime Now
        {
            get { return start.AddTicks(watch.Elapsed.Ticks); }
        }
    }
}
