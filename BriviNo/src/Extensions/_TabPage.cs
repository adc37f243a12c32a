/*
 * Changes a tab page's image and redraws the tab headers.
 */
using System;
using System.Windows.Forms;

namespace BriviNo.Extensions
{
    public static class _TabPage
    {
        public static void SetImageIndex(this TabPage _TabPage, Int32 _ImageIndex, bool _Force = false)
        {
            // Skips the work when the index is unchanged, unless _Force asks for a redraw anyway.
            if( ( _TabPage.ImageIndex != _ImageIndex ) || _Force )
            {
                _TabPage.ImageIndex = _ImageIndex;
                // Requires the page to sit in a parent.
                _TabPage.Parent.Invalidate(false);
            }
        }

    }
}
