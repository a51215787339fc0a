/*
 * Rounds a DateTime down to a whole multiple of an interval, and writes it as a UTC ISO 8601
 * string with milliseconds.
 */
using System;
using System.Globalization;

namespace FenleVik.Core.Extensions
{
    public static class DateTimeExtensions
    {
        public static DateTime Truncate(this DateTime dateTime, TimeSpan timeSpan)
        {
            if (timeSpan == TimeSpan.Zero)
                return dateTime;

            // Drops the remainder of the tick count, e.g. 10:07:45 truncated to 5 minutes gives
            // 10:05:00.
            return dateTime.AddTicks(-(dateTime.Ticks % timeSpan.Ticks));
        }

        public static string ToUtcIso8601(this DateTime dateTime)
        {
            // ToUniversalTime treats a value of Unspecified kind as local before formatting.
            return dateTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
        }
    }
}
