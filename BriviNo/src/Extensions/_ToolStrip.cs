/*
 * Hides separators that have no available item before them or none after them, such as leading,
 * repeated or trailing ones, and shows the rest. With _IncludeSubmenus it repeats the same cleanup
 * on every drop-down item's sub-items.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace BriviNo.Extensions
{
    [DesignerCategory("Code")]
    public static class _ToolStrip
    {
        public static void CleanUpSeparators(this ToolStripItemCollection _This, bool _IncludeSubmenus = true)
        {
            bool hasVisibleItemAbove = false;
            var visibleSeparators = new List<ToolStripSeparator>();
            var invisibleSeparators = new List<ToolStripSeparator>();
            ToolStripSeparator lastSeparator = null;

            // remove top separator, more invisible separators
            for (int i = 0; i < _This.Count; i++)
            {
                var item = _This[i];
                var separator = item as ToolStripSeparator;
                if (separator != null)
                {
                    // A separator is kept only if an available item came after the previous kept
                    // one. Clearing the flag makes a second separator in a row hidden.
                    if (hasVisibleItemAbove)
                    {
                        visibleSeparators.Add(separator);
                        lastSeparator = separator;
                        hasVisibleItemAbove = false;
                    }
                    else
                    {
                        invisibleSeparators.Add(separator);
                    }
                }
                else if (item.Available)
                {
                    hasVisibleItemAbove = true;
                }

                if (_IncludeSubmenus)
                {
                    var ddItem = item as ToolStripDropDownItem;
                    if (ddItem != null)
                    {
                        (ddItem).DropDownItems.CleanUpSeparators(true);
                    }
                }
            }

            // When nothing available follows the last kept separator, it is hidden too. For [Sep,
            // A, Sep, Sep, B, Sep], the first and third are hidden, the second is shown and the
            // last is hidden here.
            if (!hasVisibleItemAbove && lastSeparator != null)
                invisibleSeparators.Add(lastSeparator);

            foreach (var visibleSeparator in visibleSeparators)
            {
                visibleSeparator.Visible = true;
            }

            // Runs after the visible loop, so a trailing separator that sits in both lists ends up
            // hidden.
            foreach (var invisibleSeparator in invisibleSeparators)
            {
                invisibleSeparator.Visible = false;
            }
        }
    }
}
