/*
 * Static extension helpers for integers: range checks and formatting for identifiers kept in two
 * ranges, a 12-digit one and a 4-to-7-digit one, plus letter-prefixed six-digit labels, minutes
 * shown as hours, metric and binary size suffixes, set-bit counts and BCD byte conversion. The
 * range constants are shared by the Is* checks and by the ToHdvNum overloads, which choose a
 * format by the range a value falls in. Signed overloads cast to the unsigned type and delegate,
 * so negative inputs wrap to large values and land in the out-of-range paths. Some output depends
 * on the current culture.
 */
using System;
using System.Globalization;

namespace BriviNo.Extensions
{
    public static class _IntegerTypes
    {
        /// <summary>
        /// Inclusive bounds of the 12-digit range: the smallest and largest 12-digit numbers.
        /// </summary>
        public const long MinHdvNumTSI = 100000000000L;
        public const long MaxHdvNumTSI = 999999999999L;

        /// <summary>
        /// Inclusive bounds of the short range, four to seven digits, printed as "0-000".
        /// </summary>
        public const long MinHdvNumNational = 1000L;
        public const long MaxHdvNumNational = 9999999L;

        public static string FormatMotoH ( this uint _This )
        {
            // Value in minutes shown as hours and minutes; 125 gives "2:05" with a colon
            // separator.
            return string.Format ( "{0}{1}{2:00}",
                _This / 60,
                CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator,
                _This % 60 );
        }

        /// <summary>
        /// Gives the same text as the uint overload for non-negative values, including the
        /// culture's time separator.
        /// </summary>
        public static string FormatMotoH ( this int _This )
        {
            return string.Format ( "{0}{1}{2:00}",
                _This / 60,
                CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator,
                _This % 60 );
        }

        /// <summary>
        /// "000000" pads to at least six digits but never truncates: 42 gives "V000042", 1234567
        /// gives "V1234567". ToMNum and ToSNum follow the same pattern with their own letter.
        /// </summary>
        public static string ToVNum ( this uint num )
        {
            return "V" + num.ToString ( "000000" );
        }

        public static string ToVNum ( this int num )
        {
            // Negative values wrap to large unsigned numbers.
            return ((uint)num).ToVNum ();
        }

        public static string ToMNum ( this uint num )
        {
            return "M" + num.ToString ( "000000" );
        }

        public static string ToMNum ( this int num )
        {
            return ( ( uint ) num ).ToMNum ();
        }

        public static string ToSNum ( this uint num )
        {
            return "S" + num.ToString ( "000000" );
        }

        public static string ToSNum ( this int num )
        {
            return ( ( uint ) num ).ToSNum ();
        }

        /// <summary>
        /// A ushort has at most five digits, so the result is always padded: 65535 gives "S065535".
        /// </summary>
        public static string ToSNum ( this ushort num )
        {
            return ( ( uint ) num ).ToSNum ();
        }

        public static bool IsValidTSI ( this ulong _This )
        {
            // Both ends pass, so exactly 100000000000 and 999999999999 are valid.
            return MinHdvNumTSI <= _This && _This <= MaxHdvNumTSI;
        }

        public static bool IsValidTSI ( this long _This )
        {
            // Negative values become huge after the cast and so fail the check.
            return IsValidTSI ( ( ulong ) _This );
        }

        public static bool IsValidNationalPart ( this ulong _This )
        {
            return MinHdvNumNational <= _This && _This <= MaxHdvNumNational;
        }

        public static bool IsValidNationalPart ( this long _This )
        {
            return IsValidNationalPart ( ( ulong ) _This );
        }

        public static bool IsValidNationalPart ( this uint _This )
        {
            return MinHdvNumNational <= _This && _This <= MaxHdvNumNational;
        }

        public static bool IsValidNationalPart ( this int _This )
        {
            // -1 becomes 4294967295 and fails the check.
            return IsValidNationalPart ( ( uint ) _This );
        }

        /// <summary>
        /// Checks the 12-digit range first, then the short range, then falls back to plain digits;
        /// the first range that matches picks the format.
        /// </summary>
        public static string ToHdvNum ( this ulong num, bool _EuroFormat, string delimiter = " " )
        {
            // A 12-digit number in the TSI range.
            if ( MinHdvNumTSI <= num && num <= MaxHdvNumTSI ) // OPR
            {
                if ( _EuroFormat )
                {
                    // The quotes make the delimiter literal text in the custom format; with " ",
                    // 123456789012 gives "12 34 5678 901-2".
                    var format = String.Format ( "00'{0}'00'{0}'0000'{0}'000-0", delimiter );
                    return num.ToString ( format );
                }

                // Digits 3 and 4 are the country code; 123456789012 gives 34.
                int country = ( int ) ( num / 100000000UL % 100UL );
                // Drops the trailing check digit.
                num /= 10UL;
                if ( 0 != country )
                {
                    // Countries 54 and 56 keep 6 digits and others keep 7, shown as "0-000".
                    num %= ( 54 == country || 56 == country ) ? 1000000UL : 10000000UL;
                    // For 123456789012 (country 34) num becomes 12345678901, then 5678901, printed
                    // "5678-901"; with country 54 it keeps 678901 and prints "678-901".
                    return num.ToString ( "0-000" );
                }
            }

            if ( MinHdvNumNational <= num && num <= MaxHdvNumNational ) // VVS
            {
                // 1234567 gives "1234-567"; 1000 gives "1-000".
                return num.ToString ( "0-000" );
            }
            else // default
            {
                // A TSI number whose country is 00 falls through to here.
                return num.ToString ();
            }
        }

        public static string ToHdvNum ( this long num, bool _EuroFormat, string delimiter = " " )
        {
            // Negative values wrap past the 12-digit maximum and print as their unsigned digits;
            // -1 gives "18446744073709551615".
            return ( ( ulong ) num ).ToHdvNum ( _EuroFormat, delimiter );
        }

        /// <summary>
        /// True when the value lies in either range; values between them, such as 10000000, are
        /// invalid.
        /// </summary>
        public static bool IsValidHdvNum ( this ulong num )
        {
            return ( MinHdvNumTSI <= num && num <= MaxHdvNumTSI ) || ( MinHdvNumNational <= num && num <= MaxHdvNumNational );
        }

        /// <summary>
        /// Despite the name, this returns validity and not a formatted string.
        /// </summary>
        public static bool ToHdvNum ( this long num ) => IsValidHdvNum ( ( ulong ) num ); 

        public static string ToHdvNum(this uint _This)
        {
            // A uint cannot reach the 12-digit range, as its maximum is about 4.29 billion, so
            // only the short range is checked.
            if ( MinHdvNumNational <= _This && _This <= MaxHdvNumNational ) // HVS
            {
                return _This.ToString ( "0-000" );
            }
            else
            {
                // "N0" adds culture-specific group separators.
                return _This.ToString ( "N0" );
            }
        }

        /// <summary>
        /// Negative values wrap to above 4 billion and take the "N0" branch.
        /// </summary>
        public static string ToHdvNum ( this int num ) => (( uint ) num).ToHdvNum ();

        /// <summary>
        /// Below 10000 gives empty; up to 6 digits uses digits 7-9 of the zero-padded 12; otherwise
        /// digits 5-8. The value 999999999999 itself throws.
        /// </summary>
        public static string ToHdvType ( this ulong num )
        {
            if ( num < 10000UL )
            {
                return string.Empty;
            }
            else if ( num <= 999999UL )
            {
                // 12345 pads to "000000012345", the slice is "012", trimmed to "12".
                return num.ToString ( "000000000000" ).Substring ( 6, 3 ).TrimStart ( '0' );
            }
            else if ( num < 999999999999UL )
            {
                // 123456789012 gives "5678"; 100000000000 slices "0000", which trims to an empty
                // string.
                return num.ToString ( "000000000000" ).Substring ( 4, 4 ).TrimStart ( '0' );
            }
            else throw new ArgumentOutOfRangeException ( nameof ( num ) );
        }

        public static string ToHdvType ( this long num )
        {
            return ((ulong)num).ToHdvType ();
        }
        /// <summary>
        /// Kept largest first, so the first unit exceeded wins.
        /// </summary>
        private readonly static ToStringMetricStep[] ToStringMetricStepsBase_ = new[] {
            new ToStringMetricStep () { UnitMultiplier = 1_000_000_000_000_000_000L, UnitPrefix = "E" },
            new ToStringMetricStep () { UnitMultiplier = 1_000_000_000_000_000L, UnitPrefix = "P" },
            new ToStringMetricStep () { UnitMultiplier = 1_000_000_000_000L, UnitPrefix = "T" },
            new ToStringMetricStep () { UnitMultiplier = 1_000_000_000L, UnitPrefix = "G" },
            new ToStringMetricStep () { UnitMultiplier = 1_000_000L, UnitPrefix = "M" },
            new ToStringMetricStep () { UnitMultiplier = 1_000L, UnitPrefix = "k" }
        };

        /// <summary>
        /// Powers of two from 2^60 down to 2^10, also largest first.
        /// </summary>
        private readonly static ToStringMetricStep[] ToStringMetricStepsBaseI = new[] {
            new ToStringMetricStep () { UnitMultiplier = 1_152_921_504_606_846_976L, UnitPrefix = "Ei" },
            new ToStringMetricStep () { UnitMultiplier = 1_125_899_906_842_624L, UnitPrefix = "Pi" },
            new ToStringMetricStep () { UnitMultiplier = 1_099_511_627_776L, UnitPrefix = "Ti" },
            new ToStringMetricStep () { UnitMultiplier = 1_073_741_824L, UnitPrefix = "Gi" },
            new ToStringMetricStep () { UnitMultiplier = 1_048_576L, UnitPrefix = "Mi" },
            new ToStringMetricStep () { UnitMultiplier = 1_024L, UnitPrefix = "ki" }
        };

        /// <summary>
        /// One entry of a step table: the divisor and the suffix appended after the scaled value.
        /// </summary>
        private struct ToStringMetricStep
        {
            public long UnitMultiplier;
            public string UnitPrefix;
        }

        /// <summary>
        /// With baseI false the steps are powers of 1000; negative numbers never exceed a step and
        /// come back as plain digits.
        /// </summary>
        public static string ToStringMetric ( this long num, bool baseI = true )
        {
            foreach ( var Step in baseI ? ToStringMetricStepsBaseI : ToStringMetricStepsBase_ )
            {
                // A strict > means exactly 1024 stays "1024", not "1ki".
                if ( num > Step.UnitMultiplier )
                {
                    // Divides as double so the fraction survives; 1025 gives 1.0009..., which
                    // ".##" rounds to "1", so the result is "1ki". Values of ten or more keep one
                    // decimal: 15360 gives "15ki". The decimal separator follows the current
                    // culture.
                    var NewVal = num / ( double ) Step.UnitMultiplier;
                    // ".##" leaves out the leading zero and any trailing zeros; 1536 gives
                    // "1.5ki".
                    return $"{( NewVal < 10 ? NewVal.ToString ( ".##" ) : NewVal.ToString ( ".#" ) )}{Step.UnitPrefix}";
                }
            }
            // Reached for values up to and including the smallest step, 1024 or 1000.
            return num.ToString ();
        }

        public static string ToStringMetric ( this int num, bool baseI = true ) => ToStringMetric ( ( long ) num, baseI );

        public static int BitCount ( this ulong _Number )
        {
            int bits = 0;
            while ( _Number != 0 )
            {
                // Counts set bits one at a time, at most 64 passes.
                bits += unchecked ( ( int ) ( _Number & 1 ) );
                _Number >>= 1;
            }
            // Zero skips the loop and returns 0.
            return bits;
        }

        public static int BitCount ( this long _Number )
        {
            return ( ( ulong ) _Number ).BitCount ();
        }

        public static int BitCount ( this uint _Number )
        {
            return ( ( ulong ) _Number ).BitCount ();
        }

        public static int BitCount ( this int _Number )
        {
            // Sign extension makes -1 count as 64 bits, not 32.
            return ( ( ulong ) _Number ).BitCount ();
        }

        public static int BitCount ( this ushort _Number )
        {
            return ( ( ulong ) _Number ).BitCount ();
        }

        /// <summary>
        /// Sign extension applies here too: (short)-1 counts 64 bits, not 16.
        /// </summary>
        public static int BitCount ( this short _Number )
        {
            return ( ( ulong ) _Number ).BitCount ();
        }

        public static int BitCount ( this byte _Number )
        {
            return ( ( ulong ) _Number ).BitCount ();
        }

        /// <summary>
        /// (sbyte)-1 likewise counts 64 bits, not 8.
        /// </summary>
        public static int BitCount ( this sbyte _Number )
        {
            return ( ( ulong ) _Number ).BitCount ();
        }

        /// <summary>
        /// Reads the high nibble as tens and the low nibble as units: 0x42 gives 42.
        /// </summary>
        public static byte FromBCD ( this byte _this ) // [0-99]↔[0-9A-F]
        {
            // Either nibble above 9 is not valid BCD.
            if ( ( _this >> 4 ) > 9 || ( ( _this & 0x0F ) > 9 ) )
            {
                // 0x1A throws because its low nibble is 10; 0xA0 throws because of its high
                // nibble.
                throw new ArgumentOutOfRangeException ( nameof ( _this ) );
            }

            return ( byte ) ( 10 * ( _this >> 4 ) + ( _this & 0x0F ) );
        }

        public static byte ToBCD ( this byte _this ) // [0-99]↔[0-9A-F]
        {
            if ( _this > 99 )
            {
                throw new ArgumentOutOfRangeException ( nameof ( _this ) );
            }

            // Puts tens in the high nibble and units in the low: 42 gives 0x42, 99 gives 0x99.
            return ( byte ) ( ( ( _this / 10 ) << 4 ) + ( _this % 10 ) );
        }
    }

}
