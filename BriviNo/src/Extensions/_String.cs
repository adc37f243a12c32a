using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.ComponentModel;

namespace BriviNo.Extensions
{

    public static class _String
    {
        /// <summary>
        /// Null, empty or whitespace-only input gives null. Only NotSupportedException maps to
        /// null; a converter can throw other exceptions for malformed text, and those propagate.
        /// </summary>
        public static Nullable<T> ConvertToNullable<T>(this String _This) where T : struct
        {
            Nullable<T> retval;
            // If the string has no length (void string), then return null.
            if( String.IsNullOrEmpty( _This ) || _This.Trim().Length == 0 )
                return null;

            try
            {
                // Attempt to convert and return the string.
                retval = (T)TypeDescriptor.GetConverter( typeof( T ) ).ConvertFrom( _This );
            }
            catch (NotSupportedException)
            {
                // Default to NULL if the conversion fails.
                retval = null;
            }

            return retval;
        }

        /// <summary>
        /// Uses Char.IsWhiteSpace, so tabs, newlines and non-breaking spaces are removed as well as
        /// plain spaces.
        /// </summary>
        public static String RemoveAllWhitespace(this String _This)
        {
            return new string( _This.Where( c => !Char.IsWhiteSpace( c ) ).ToArray() );
        }

        public static String RemoveDiacritics(this String _This)
        {
            // Decomposes so accents become separate marks, drops the marks, then recomposes. For
            // example "é" becomes "e".
            return new string( _This.Normalize( NormalizationForm.FormD )
                .Where( ch => CharUnicodeInfo.GetUnicodeCategory( ch ) != UnicodeCategory.NonSpacingMark ).ToArray() )
                .Normalize( NormalizationForm.FormC );
        }

        public static string DashToEmpty(this String _This)
        {
            // Only a lone "-" is cleared; "--" or " - " is returned unchanged. Null input throws.
            if( _This.Equals("-") )
                return string.Empty;

            return _This;
        }

        /// <summary>A String extension method that replace after first character.</summary>
        /// <param name="_this">The _this to act on.</param>
        /// <param name="_c">   The c to process.</param>
        /// <param name="_append">  The append.</param>
        /// <returns>A String.</returns>
        public static string ReplaceAfterFirstChar(this String _this, char _c, string _append)
        {
            var idx = _this.IndexOf( _c );
            // Keeps the text before the first _c, then always appends _c and _append. For example
            // ("a.b.c", '.', "x") gives "a.x", and with no '.' present it gives "a.b.c.x".
            return ( idx >= 0 ? _this.Substring(0, idx) : _this ) + _c + _append;
        }
    }
}
