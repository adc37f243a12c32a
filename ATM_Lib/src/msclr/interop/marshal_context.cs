using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    // Marshaling context class that cleans up list after marshaling operation
    internal class marshal_context : IDisposable
    {
        // Cleanup list of objects allocated during marshaling operation
        internal readonly LinkedList<Object> _clean_up_list = new LinkedList<Object>();

        /// <summary>
        /// Nodes added to the cleanup list live as long as this context, so marshaled pointers must
        /// not be used after Dispose.
        /// </summary>
        public marshal_context()
        {
        }

        private void CleanUp()
        {
            // Call Dispose on every disposable item of the list
            LinkedList<Object>.Enumerator e = _clean_up_list.GetEnumerator();
            // Items are disposed in insertion order; entries that are not IDisposable are skipped.
            while (e.MoveNext())
            {
                IDisposable md = e.Current as IDisposable;
                if (md != null)
                    md.Dispose();
            }
        }

        /// <summary>
        /// There is no finalizer here, so cleanup happens only through an explicit Dispose call.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool _bDisposing)
        {
            if (_bDisposing)
            {
                CleanUp();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
