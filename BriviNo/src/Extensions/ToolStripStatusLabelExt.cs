/*
 * Paints the status label by hand, without the base painting: it fills the bounds with BackColor,
 * draws a 3D border on the chosen BorderSides, and then has the owning strip's renderer draw the
 * text one pixel inside the border.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BriviNo.Extensions
{
    public class ToolStripStatusLabelExt : ToolStripStatusLabel
    {
        protected override void OnPaint ( PaintEventArgs e )
        {
            var rc = new Rectangle ( 0, 0, Width - 1, Height - 1 );
            using ( var brush = new SolidBrush ( BackColor ) )
                e.Graphics.FillRectangle ( brush, rc );
            if ( BorderSides != ToolStripStatusLabelBorderSides.None )
            {
                // The cast maps flags by numeric value; Left, Top, Right and Bottom have the same
                // bits in both enums.
                ControlPaint.DrawBorder3D ( e.Graphics, rc, BorderStyle, ( Border3DSide ) BorderSides );
            }
            rc.Inflate ( -1, -1 );
            Owner.Renderer.DrawItemText ( new ToolStripItemTextRenderEventArgs ( e.Graphics, this, Text, rc, ForeColor, Font, TextAlign ) );
        }
    }
}
