/*
 * Date helpers for a compact revision number and for Unix timestamps in seconds.
 */
using System;

namespace BriviNo.Extensions
{
    public static class _DateTime
    {
        const long UnixEpoch = 621355968000000000L;
        const long SecondsToTicksMultiplier = 10000000L;

        public static uint ToHMHrevision ( this DateTime time )
        {
            // Year, month and day pack as (year-2000)*10000 + month*100 + day, so year offset 24,
            // month 3, day 15 gives 240315.
            return (uint)((time.Year - 2000) * 10000 + time.Month*100 + time.Day);
        }

        // To Unix TimeStamp
        public static long ToUnixTime ( this DateTime _Time )
        {
            // Integer division drops sub-second ticks, and the DateTime's Kind is not taken into
            // account.
            return ( _Time.Ticks - UnixEpoch ) / SecondsToTicksMultiplier;
        }

        // From Unix TimeStamp
        public static DateTime FromUnixTime ( long _Time )
        {
            // The result is always marked as UTC.
            return new DateTime ( _Time * SecondsToTicksMultiplier + UnixEpoch, DateTimeKind.Utc );
        }
    }
}
