/*
 * Conversion helpers for loosely typed values.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace BriviNo.Extensions
{
    public static class _Object
    {
        public static T _ConvertTo<T> ( this object value )
        {
            Type convertToType = typeof ( T );
            if ( value is T ) return ( T ) value;

            try
            {
                // Nullable targets use the TypeDescriptor converter, since Convert.ChangeType
                // cannot produce a Nullable type.
                if ( Nullable.GetUnderlyingType ( convertToType ) != null )
                {
                    return ( T ) TypeDescriptor.GetConverter ( convertToType ).ConvertFrom ( value );
                }
                return ( T ) Convert.ChangeType ( value, typeof ( T ) );
            }
            catch ( Exception )
            {
                // Any failure yields default(T): 0 for int, null for int?.
                return default ( T );
            }
        }

        public static decimal ToDecimal ( this object obj )
        {
            // Invariant culture, so a string such as "1.5" is read with a dot decimal separator
            // whatever the current locale.
            return Convert.ToDecimal ( obj, CultureInfo.InvariantCulture );
        }
    }
}
