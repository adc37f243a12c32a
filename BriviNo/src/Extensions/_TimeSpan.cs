/*
 * Formats durations as hours and minutes, with optional seconds, using the current culture's time
 * separator. Hours are not wrapped at 24.
 */
using System;
using System.Globalization;

namespace BriviNo.Extensions
{
    public static class _TimeSpan
    {
        public static String FormatHM(this TimeSpan _This)
        {
            // Rounds to whole minutes first: 26 h 5 min 40 s is 1565.67 minutes, which rounds to
            // 1566 and gives "26:06".
            return FormatHM_NoRound( TimeSpan.FromMinutes( Math.Round( _This.TotalMinutes ) ) );
        }

        public static String FormatHMS(this TimeSpan _This)
        {
            // The same span shown with seconds gives "26:05:40".
            var ts = TimeSpan.FromSeconds( Math.Round( _This.TotalSeconds ) );
            return FormatHM_NoRound(ts)
                    + CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator
                    + ts.Duration().Seconds.ToString().PadLeft( 2, '0' )
                ;
        }

        static String FormatHM_NoRound(this TimeSpan _This)
        {
            var ts = _This.Duration();
            // The sign comes from the original value and the digits from its absolute value, so
            // -90 minutes gives "-1:30".
            return ( _This.TotalHours < 0 ? "-" : "" )
                    + (int)ts.TotalHours + CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator
                    + ts.Minutes.ToString().PadLeft( 2, '0' )
                    ;
        }
    }
}
