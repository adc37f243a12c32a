using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    // Context node class that frees its native buffer when disposed or finalized
    internal class NativePointerHolder : context_node_base, IDisposable
    {
        /// <summary>
        /// Native buffer owned by this node, released through C_Helper.FreeMemory when the node is
        /// disposed or finalized.
        /// </summary>
        private unsafe sbyte* _ptr;

        private unsafe void _Dispose()
        {
            C_Helper.FreeMemory(_ptr);
            // Clearing the pointer makes repeated Dispose calls, or a later finalizer run, free
            // nothing.
            _ptr = null;
            // Keeps this node reachable until the native free returns, so the finalizer cannot run
            // on it during the call.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Lets the free run even when the native side raises a corrupted-state exception, which
        /// managed code would otherwise not catch.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool _bDisposing)
        {
            _Dispose();
        }

        /// <summary>
        /// Standard dispose pattern: the finalizer is suppressed after an explicit dispose so the
        /// buffer is not released by both paths.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~NativePointerHolder()
        {
            Dispose(false);
        }
    }

    // Context node class that marshals a String into a native Unicode buffer
    internal class UnicodeStringMarshaler : context_node_base, IDisposable
    {
        private IntPtr _ip;

        /// <summary>
        /// The caller's pointer is set to memory this object owns; it stays valid only until
        /// Dispose or finalization.
        /// </summary>
        public unsafe UnicodeStringMarshaler(char** _to_object, String _from_object)
        {
            _ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*)_ip.ToPointer();
        }

        private void _Dispose()
        {
            // Clearing the pointer after the free makes repeated Dispose calls, or a later
            // finalizer run, do nothing.
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
                _ip = IntPtr.Zero;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool _bDisposing)
        {
            _Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~UnicodeStringMarshaler()
        {
            Dispose(false);
        }
    }
}
