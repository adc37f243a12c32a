using System;
using System.Runtime.InteropServices;

namespace BriviNo.Extensions
{

    /// <summary>
    /// Extension methods for System.Runtime.InteropServices.Marshal.
    /// </summary>
    public static class _Marshal
    {
        #region to Class object

        /// <summary>
        /// Marshals data from a managed byte[] to a provided class object.
        /// </summary>
        /// <typeparam name="T">The destination class type.</typeparam>
        /// <param name="_Buffer">The source buffer.</param>
        /// <param name="_Dst">The destination class object.</param>
        /// <param name="_Offset">The zero-based index in the source byte array.</param>
        public static void MarshalToClass<T>(this byte[] _Buffer, T _Dst, int _Offset = 0) where T : class
        {
            // Pin the managed memory while, copy it out the data, then unpin it.
            var handle = GCHandle.Alloc( _Buffer, GCHandleType.Pinned );
            // There is no bounds check. T's marshalled size from _Offset must fit in _Buffer, or
            // memory past the array is read. The handle is freed even if marshalling throws.
            try { Marshal.PtrToStructure( handle.AddrOfPinnedObject() + _Offset, _Dst ); }
            finally { handle.Free(); }
        }

        /// <summary>
        /// Marshals data from a managed byte[] to a new instance of class <see cref="T"/>.
        /// </summary>
        /// <typeparam name="T">The destination class type parameter.</typeparam>
        /// <param name="_Buffer">The source buffer.</param>
        /// <param name="_Offset">The zero-based index in the source byte array.</param>
        public static T MarshalToClass<T>(this byte[] _Buffer, int _Offset = 0) where T : class
        {
            // Pin the managed memory while, copy it out the data, then unpin it
            var handle = GCHandle.Alloc( _Buffer, GCHandleType.Pinned );
            // Same size rule as above. The returned object is a new instance with no link to the
            // buffer.
            try { return Marshal.PtrToStructure<T>( handle.AddrOfPinnedObject() + _Offset ); }
                finally { handle.Free(); }
        }

        /// <summary>
        /// Marshals data from a managed byte[] to a new instance of class <see cref="T"/>.
        /// </summary>
        /// <param name="_Buffer">The source buffer.</param>
        /// <param name="_Type">The type to convert to.</param>
        /// <param name="_Offset">The zero-based index in the source byte array.</param>
        public static object MarshalToClass(this byte[] _Buffer, Type _Type, int _Offset = 0)
        {
            // Pin the managed memory while, copy it out the data, then unpin it
            var handle = GCHandle.Alloc( _Buffer, GCHandleType.Pinned );
            // _Type must be a type with a marshallable layout. The size-versus-buffer rule above
            // applies here too.
            try { return Marshal.PtrToStructure( handle.AddrOfPinnedObject() + _Offset, _Type ); }
            finally { handle.Free(); }
        }
        #endregion
        #region to byte[]

        /// <summary>
        /// Marshals data to a provided byte array.
        /// </summary>
        /// <typeparam name="T">The source class type.</typeparam>
        /// <param name="_Src">The source class object.</param>
        /// <param name="_Dst">The destination buffer.</param>
        /// <param name="_Offset">The zero-based index in the destination byte array.</param>
        public static void MarshalToByteArray<T>(this T _Src, byte[] _Dst, int _Offset = 0) where T : class
        {
            // Uses the runtime size of _Src, so the check covers the instance actually passed.
            var srcSize = Marshal.SizeOf<T>( _Src );
            // This checks before pinning so nothing is written past the array end. A negative
            // _Offset is not rejected here.
            if( _Dst.Length < _Offset + srcSize )
                throw new InvalidOperationException( "not enough space in _Dst" );

            // Pin the managed memory while, copy it out the data, then unpin it
            var handle = GCHandle.Alloc( _Dst, GCHandleType.Pinned );
            // false means the destination is treated as fresh memory, so old contents are not
            // freed as marshalled pointers.
            try { Marshal.StructureToPtr( _Src, handle.AddrOfPinnedObject() + _Offset, false ); }
            finally { handle.Free(); }
        }

        /// <summary>
        /// Marshals data to a new instance of class <see cref="Byte"/>[].
        /// </summary>
        /// <typeparam name="T">The source class type parameter.</typeparam>
        /// <param name="_Src">The source class object.</param>
        public static byte[] MarshalToByteArray<T>(this T _Src) where T : class
        {
            // The array is sized exactly to the marshalled layout, so no check is needed.
            var retval = new byte[Marshal.SizeOf<T>(_Src)];

            // Pin the managed memory while, copy it out the data, then unpin it
            var handle = GCHandle.Alloc( retval, GCHandleType.Pinned );
            try { Marshal.StructureToPtr( _Src, handle.AddrOfPinnedObject(), false ); }
            finally { handle.Free(); }

            return retval;
        }
        #endregion
    }
}
