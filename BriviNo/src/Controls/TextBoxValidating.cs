/*
 * A text box bound to a struct type T that only keeps text which parses as T. Parsing uses T's
 * public static TryParse(string, out T), found by reflection. OnKeyDown snapshots the text and
 * caret, and OnTextChanged restores that snapshot when the new text fails to parse, so an invalid
 * keystroke is undone. Losing focus rewrites the text in FormatValue form. Subclasses override
 * TryParse and FormatValue to accept looser input and show a custom layout.
 */
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using BriviNo.Extensions;

namespace BriviNo.Controls
{
    [DesignerCategory ( "Code" )]
    public class TextBoxValidating<T> : TextBox
        where T : struct
    {
        public T? Value
        {
            get
            {
                // Empty or unparsable text reads as null rather than throwing.
                if ( string.IsNullOrEmpty ( Text ) || !TryParse ( Text, out T Result ) )
                {
                    return null;
                }
                else
                {
                    return Result;
                }
            }
            set
            {
                // Only text that parses back through TryParse is written, so a value the subclass
                // rejects, such as one above its limit, clears the box instead.
                if ( value.HasValue && TryParse ( FormatValue ( value.Value ), out _ ) )
                {
                    Text = FormatValue ( value.Value );
                }
                else
                {
                    Text = string.Empty;
                }
            }
        }

        protected override void OnLostFocus ( System.EventArgs e )
        {
            // Normalises what the user typed: for an int box "007" parses to 7 and is shown as
            // "7"; unparsable text becomes empty.
            Text = !Value.HasValue ? string.Empty : FormatValue ( Value.Value );

            base.OnLostFocus ( e );
        }

        private string OldText;
        private int OldSelectionStart;

        protected override void OnTextChanged ( System.EventArgs e )
        {
            // The event may be triggered twice with the same Text
            if ( Text.Equals ( OldText ) )
            {
                return;
            }

            // Empty text is accepted only while AllowEmptyText is true; otherwise it is treated
            // like any other parse failure.
            if ( TryParse ( Text, out _ ) || ( AllowEmptyText && string.IsNullOrEmpty ( Text ) ) )
            {
                OldText = Text;
                base.OnTextChanged ( e );
                return;
            }
            else
            {
                // Restoring Text re-enters OnTextChanged, where the equality check with OldText
                // returns at once; base.OnTextChanged is skipped, so no TextChanged event is
                // raised for the rejected edit.
                Text = OldText;
                SelectionStart = OldSelectionStart;
                SelectionLength = 0;
                return;
            }
        }

        protected override void OnKeyDown ( KeyEventArgs e )
        {
            // Taken before the key is processed, so a rejected edit returns to the text and caret
            // as they were before this keystroke.
            OldText = Text;
            OldSelectionStart = SelectionStart;
            base.OnKeyDown ( e );
        }

        /// <summary>
        /// Null when T has no matching TryParse; TryParse then throws NotImplementedException on
        /// first use.
        /// </summary>
        private readonly MethodInfo TryParseMethodInfo = typeof ( T ).GetMethod ( "TryParse", BindingFlags.Public | BindingFlags.Static, null, new[ ] { typeof ( string ), typeof ( T ).MakeByRefType () }, null );
        public bool AllowEmptyText { get; set; } = true;

        protected virtual bool TryParse ( string _Text, out T _Result )
        {
            if ( null == TryParseMethodInfo ) throw new System.NotImplementedException ( "TextBoxValidating<T>.TryParse not implemented for type " + typeof ( T ).Name );

            _Result = default ( T );
            object[ ] arguments = new object[ ] { _Text, null };
            // Reflection writes the out parameter back into arguments[1], which is read only when
            // the call returned true.
            object Result = TryParseMethodInfo.Invoke ( null, arguments );
            if ( Result is bool && ( bool ) Result )
            {
                _Result = ( T ) arguments[ 1 ];
                return true;
            }
            else
            {
                return false;
            }
        }

        protected virtual string FormatValue ( T _Value )
        {
            return _Value.ToString ();
        }
    }

    public class TextBoxValidatingShort : TextBoxValidating<short> { }
    public class TextBoxValidatingUShort : TextBoxValidating<ushort> { }
    public class TextBoxValidatingInt : TextBoxValidating<int> { }
    public class TextBoxValidatingUInt : TextBoxValidating<uint> { }
    public class TextBoxValidatingLong : TextBoxValidating<long> { }
    public class TextBoxValidatingULong : TextBoxValidating<ulong> { }
    public class TextBoxValidatingDouble : TextBoxValidating<double> { }

    [DesignerCategory ( "Code" )]
    public class TextBoxValidatingSNum : TextBoxValidatingUShort
    {
        protected override bool TryParse ( string _Text, out ushort _Result )
        {
            // Whitespace and one leading S or s are dropped, so "s 12" parses as 12.
            string Input = _Text.RemoveAllWhitespace ();
            if ( Input.StartsWith ( "S", true, null ) )
            {
                Input = Input.Substring ( 1 );
            }

            return base.TryParse ( Input, out _Result );
        }

        protected override string FormatValue ( ushort _Value )
        {
            return _Value.ToSNum ();
        }
    }

    [DesignerCategory ( "Code" )]
    public sealed class TextBoxValidatingUIC : TextBoxValidatingULong
    {
        public TextBoxValidatingUIC ()
            : base ()
        {
            // 16 characters leave room for the digits plus the separators that FormatValue
            // inserts.
            MaxLength = 16;
        }

        /// <summary>
        /// Dashes become spaces, the culture's group separator is removed, then all whitespace
        /// goes, so "1234-5678" parses as 12345678; results above MaxHdvNumTSI are rejected.
        /// </summary>
        protected override bool TryParse ( string _Text, out ulong _Result )
        {
            // allow user inputs with a "-"
            string TXT = _Text.Replace ( '-', ' ' ).Replace ( System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, "" ).RemoveAllWhitespace ();

            return base.TryParse ( TXT, out _Result ) && ( _Result <= _IntegerTypes.MaxHdvNumTSI );
        }

        protected override string FormatValue ( ulong _Value )
        {
            return _Value.ToHdvNum ( true, " " );
        }
    }
    [DesignerCategory ( "Code" )]
    public sealed class TextBoxValidatingHDV : TextBoxValidatingUInt
    {
        public TextBoxValidatingHDV ()
            : base ()
        {
            MaxLength = 8;
        }

        protected override bool TryParse ( string _Text, out uint _Result )
        {
            // One dash splits two groups and the second is left-padded to three digits: "1-23"
            // becomes "1"+"023", which is 1023 and is shown back as "1-023". More than one dash is
            // rejected; results above MaxHdvNumNational fail.
            var split = _Text.RemoveAllWhitespace ().Split ( '-' );
            if ( split.Length == 2 )
                split[ 1 ] = split[ 1 ].PadLeft ( 3, '0' );
            
            if ( split.Length > 2 )
            {
                _Result = 0;
                return false;
            }
            return base.TryParse ( string.Concat ( split ), out _Result ) && ( _Result <= _IntegerTypes.MaxHdvNumNational );
        }

        protected override string FormatValue ( uint _Value )
        {
            return _Value.ToString ( "0-000" );
        }
    }
}
