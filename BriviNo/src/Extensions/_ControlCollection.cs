/*
 * Disposes every control held in a collection.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace BriviNo.Extensions
{
    [DesignerCategory( "Code" )]
    public static class _ControlCollection
    {
        public static void DisposeAll(this Control.ControlCollection _This)
        {
            if( _This == null )
                throw new ArgumentNullException( "_This" );

            // Disposing a child takes it out of this collection, so the loop keeps taking index 0
            // until the count is zero.
            while( 0 < _This.Count )
                _This[0].Dispose();
        }
    }
}
