using System;
using System.Globalization;

namespace Zentevik.EvvaVex.Private.Base.Utilities
{
    public static class DateTimeUtil
    {
        /// <summary>
        /// The local time now as yyyyMMddHHmmss.fff, 18 characters.
        /// </summary>
        public static string NowInMilliSeconds()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmss.fff", CultureInfo.InvariantCulture);
        }
    }
}
