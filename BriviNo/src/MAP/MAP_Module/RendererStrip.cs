/*
 * Provides two ToolStrip renderers. The status bar renderer fills each label with its own
 * BackColor and draws a 3D border around plain ToolStripStatusLabel items that have all border
 * sides set. The toolbar renderer draws its own hover look for unchecked buttons and leaves all
 * other states to the base renderer.
 */
using System.Windows.Forms;
using System.Drawing;
using BriviNo.Extensions;

namespace BriviNo.MAP.MAP_Module
{
	public class RendererStatusbar : ToolStripSystemRenderer
	{
		protected override void OnRenderToolStripStatusLabelBackground(ToolStripItemRenderEventArgs e)
		{
			using (SolidBrush Brush = new SolidBrush(e.Item.BackColor))
				e.Graphics.FillRectangle(Brush, e.Item.ContentRectangle);
			// Exact type comparison: subclasses of ToolStripStatusLabel skip the border and fall
			// through to the base renderer after the fill.
			if (e.Item.GetType() == typeof(ToolStripStatusLabel))
			{
				ToolStripStatusLabel Label = (ToolStripStatusLabel)e.Item;
				if (Label.BorderSides == ToolStripStatusLabelBorderSides.All)
					ControlPaint.DrawBorder3D(e.Graphics, Label.ContentRectangle, Label.BorderStyle);
			}
			else
				base.OnRenderToolStripStatusLabelBackground(e);
		}
	}

	public class RendererToolbar : ToolStripProfessionalRenderer
	{
		protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
		{
			if (!e.Item.Selected || ((ToolStripButton)e.Item).Checked)
			{
				base.OnRenderButtonBackground(e);
				return;
			}

			// Width and height are reduced by 1 so that DrawRectangle's outline stays inside the
			// item bounds.
			Rectangle Rect = new Rectangle(0, 0, e.Item.Size.Width - 1, e.Item.Size.Height - 1);
			using (SolidBrush Brush = new SolidBrush(e.Item.BackColor.ChangeBrightness(-0.09f)))
				e.Graphics.FillRectangle(Brush, Rect);
			e.Graphics.DrawRectangle(Pens.Olive, Rect);

			if (e.Item.BackgroundImage != null)
			{
				// Inset by one pixel so the image does not cover the outline.
				Rect.Inflate(-1, -1);
				e.Graphics.DrawImage(e.Item.BackgroundImage, Rect);
			}
		}
	}
}
