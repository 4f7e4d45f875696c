/*
 * Converts a DateTime to Unix seconds after converting it to UTC, and ToTimestamp narrows the long
 * result to int.
 */
using System;

namespace Dalnolio.Utilities
{
    public static class DateTimeExtensions
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static int ToTimestamp(this DateTime time)
        {
            return (int)ToUnixTimeTimestamp(time);
        }

        public static long ToUnixTimeTimestamp(this DateTime time)
        {
            // ToUniversalTime treats Local and Unspecified values as local time. Fractions of a
            // second are cut off toward zero.
            return (long)(time.ToUniversalTime() - UnixEpoch).TotalSeconds;
        }
    }
}
