/*
 * Renders menu items so that the shortcut texts in one dropdown start at a shared left edge. The
 * renderer is called separately for an item's main text and for its shortcut text; only the
 * shortcut pass is repositioned. The leftmost start seen per parent menu is cached. When a new
 * minimum appears, the dropdown is invalidated so that items drawn earlier are repainted at the
 * new column.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace BriviNo.MAP.MAP_Module
{
	public class RendererMenu : ToolStripProfessionalRenderer
	{
		/// <summary>
		/// Cleared when the owner font changes or an item is initialized, because measured widths
		/// and offsets then become stale.
		/// </summary>
		private Dictionary<ToolStripMenuItem, int> ShortcutOffsets = new Dictionary<ToolStripMenuItem, int>();
		private Font CachedFont;

		protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
		{
			ToolStrip ParentToolStrip = e.Item.Owner;
			if (!ReferenceEquals(ParentToolStrip.Font, CachedFont))
			{
				CachedFont = ParentToolStrip.Font;
				ShortcutOffsets.Clear();
			}

			if (e.Item is ToolStripMenuItem Item)
				if (Item.ShortcutKeys != Keys.None || !string.IsNullOrEmpty(Item.ShortcutKeyDisplayString))
				{
					// A text differing from Item.Text means this call draws the shortcut text.
					if (e.Text != Item.Text)
					{
						ToolStripMenuItem ParentMenuItem = (ToolStripMenuItem)e.Item.OwnerItem;
						e.TextFormat = TextFormatFlags.VerticalCenter;
						Size RequiredSize = TextRenderer.MeasureText(e.Graphics, e.Text, e.TextFont);
						// For example, with a right edge of 200 and shortcut widths 40 and 60, the
						// lefts are 160 and 140; the cached offset becomes 140 and both shortcuts
						// start there.
						int ShortcutLeft = e.TextRectangle.Right - RequiredSize.Width;
						if (!ShortcutOffsets.TryGetValue(ParentMenuItem, out int ParentOffset) ||
							ShortcutLeft < ParentOffset)
						{
							ParentOffset = ShortcutLeft;
							ShortcutOffsets[ParentMenuItem] = ParentOffset;
							ParentMenuItem.DropDown.Invalidate();
						}
						Rectangle Rect = e.TextRectangle;
						Rect.X = ParentOffset;
						Rect.Width = RequiredSize.Width;
						e.TextRectangle = Rect;
					}
				}
			base.OnRenderItemText(e);
		}

		protected override void InitializeItem(ToolStripItem item)
		{
			ShortcutOffsets.Clear();
			base.InitializeItem(item);
		}
	}
}
