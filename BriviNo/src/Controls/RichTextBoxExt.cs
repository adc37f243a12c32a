/*
 * While ReadOnly, swallows the focus, enable and set-cursor window messages before the base
 * RichTextBox handles them; all other messages, and all messages when editable, pass through.
 */
using System.Windows.Forms;

namespace BriviNo.Controls
{
    public class RichTextBoxExt : RichTextBox
    {
        protected override void WndProc ( ref Message m )
        {
            if ( ReadOnly )
            {
                switch ( m.Msg )
                {
                    case 0x7: // WM_SETFOCUS
                    case 0xA: // WM_ENABLE
                    case 0x20: // WM_SETCURSOR
                        return;
                }
            }
            base.WndProc ( ref m );
        }
    }
}
