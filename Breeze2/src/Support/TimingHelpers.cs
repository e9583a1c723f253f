using System;
using CyviVex.ECAPI.Converters;

namespace Breeze2.Support
{
    /// <summary>
    /// Converts between local times and the engine's timestamps, which are seconds since the Unix
    /// epoch in UTC.
    /// </summary>
    public static class TimingHelpers
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The local time of a timestamp, read the same way as the engine's state.
        /// </summary>
        public static DateTime FromTimestamp(this long ts) => Timestamps.FromTimestamp(ts);

        /// <summary>
        /// Whole seconds since the epoch; a local time is converted to UTC first.
        /// </summary>
        public static long ToUtcTimestamp(this DateTime dt) => (dt.ToUniversalTime() - Epoch).Ticks / TimeSpan.TicksPerSecond;

        /// <summary>
        /// The last moment of the day that dt falls on, e.g. 23:59:59.9999999.
        /// </summary>
        public static DateTime EndOfDay(this DateTime dt) => dt.Date.AddDays(1).AddTicks(-1);
    }
}
