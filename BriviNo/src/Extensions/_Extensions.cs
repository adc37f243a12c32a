/*
 * Assorted extension helpers: two-digit BCD packing, reading an attribute from an enum member,
 * brightening or darkening a color, linear rescaling between ranges, and click handling that lets
 * a radio button in a group be toggled off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BriviNo.Extensions
{
    [DesignerCategory ( "Code" )]
    public static class _Extensions
    {
        public static byte ToByteBCD ( this int _in )
        {
            if ( 0 > _in || 99 < _in ) throw new ArgumentOutOfRangeException ( nameof ( _in ) );

            // Tens go to the high nibble and units to the low, so 42 becomes 0x42.
            return ( byte ) ( ( ( _in / 10 ) << 4 ) | ( _in % 10 ) );
        }

        public static TAttribute GetEnumValueAttribute<TAttribute> ( this Enum enumVal ) where TAttribute : Attribute
        {
            // The member is found by the value's ToString name; a value with no named member
            // leaves an empty array, and [0] then throws. Returns null when the member lacks the
            // attribute.
            return enumVal.GetType ().GetMember ( enumVal.ToString () )[ 0 ].GetCustomAttributes ( typeof ( TAttribute ), false ).OfType<TAttribute> ().FirstOrDefault ();
        }

        public static Color ChangeBrightness ( this Color color, float correctionFactor )
        {
            float red = color.R;
            float green = color.G;
            float blue = color.B;

            if ( -1.0f > correctionFactor || 1.0f < correctionFactor ) throw new ArgumentOutOfRangeException ( nameof ( correctionFactor ) );

            // A negative factor scales toward black (-0.25 multiplies each channel by 0.75); a
            // positive one moves toward 255 (0.5 on red 100 gives 177.5, truncated to 177). Alpha
            // is kept.
            if ( 0 > correctionFactor )
            {
                correctionFactor = 1.0f + correctionFactor;
                red *= correctionFactor;
                green *= correctionFactor;
                blue *= correctionFactor;
            }
            else
            {
                red = ( 255f - red ) * correctionFactor + red;
                green = ( 255f - green ) * correctionFactor + green;
                blue = ( 255f - blue ) * correctionFactor + blue;
            }

            return Color.FromArgb ( color.A, ( int ) red, ( int ) green, ( int ) blue );
        }

        /// <summary>
        /// Maps _val linearly from the input range to the output range, with each maximum passed
        /// before its minimum; when the two input bounds are equal, the decimal division throws.
        /// </summary>
        public static int Transform ( this decimal _val, decimal _maxIn, decimal _minIn, int _maxOut, int _minOut )
        {
            return ( int ) ( ( double ) ( ( _val - _minIn ) / ( _maxIn - _minIn ) ) * ( _maxOut - _minOut ) + _minOut );
        }

        public static int Transform ( this int _val, int _maxIn, int _minIn, int _maxOut, int _minOut )
        {
            // Converted to double before dividing so fractions survive until the final truncation:
            // 5 from 0..10 to 0..100 gives 50.
            return ( int ) ( ( double ) ( _val - _minIn ) / ( _maxIn - _minIn ) * ( _maxOut - _minOut ) + _minOut );
        }

        public static decimal TransformToDecimal ( this int _val, int _maxIn, int _minIn, int _maxOut, int _minOut )
        {
            // Same mapping kept as decimal, without truncation.
            return ( decimal )( _val - _minIn ) / ( _maxIn - _minIn ) * ( _maxOut - _minOut ) + _minOut;
        }

        /// <summary>
        /// Used in RadioButton Group for "Unchecked" support OnClick
        /// </summary>
        /// <param name="_group"></param>
        /// <param name="_Uncheck"></param>
        /// <param name="_sender"></param>
        public static void RadioButtonProcessClick ( this IEnumerable<RadioButton> _group, bool _Uncheck, object _sender, Action<RadioButton> _OnClick )
        {
            // Handle the RadioButtons
            foreach ( RadioButton __RadioButton in _group )
            {
                // different radio button clicked - reset
                if ( __RadioButton != _sender )
                {
                    // Every other button in the group is cleared explicitly.
                    __RadioButton.Checked = false;
                    continue;
                }

                // solution for the "uncheck" mode
                __RadioButton.Checked = _Uncheck ? !__RadioButton.Checked : true;

                // With _Uncheck, clicking the checked button clears it; otherwise it stays
                // checked. The callback runs only for the sender, after its new state is set.
                _OnClick ( __RadioButton );
            }
        }
    }
}
