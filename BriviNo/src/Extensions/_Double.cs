/*
 * Multiplies by 60, then Convert.ToUInt32 rounds and throws when the value is negative.
 */
using System;

namespace BriviNo.Extensions
{

    public static class _Double
    {
        public static string FormatMotoH(this double _This)
	    {
		    return Convert.ToUInt32( 60 * _This ).FormatMotoH( );
	    }
    }
}
