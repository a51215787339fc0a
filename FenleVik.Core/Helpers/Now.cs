/*
 * Current UTC time plus AppSettings.DateTimeDelta milliseconds, truncated to one millisecond.
 */
using System;
using FenleVik.Core.Extensions;

namespace FenleVik.Core.Helpers
{
    public static class Now
    {
        public static DateTime DateTime => DateTime.UtcNow.AddMilliseconds(AppSettings.DateTimeDelta).Truncate(TimeSpan.FromMilliseconds(1));
    }
}
