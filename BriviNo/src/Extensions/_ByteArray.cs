using System;
using System.ComponentModel;

namespace BriviNo.Extensions
{
    [DesignerCategory( "Code" )]
    public static class _ByteArray
    {
        /// <summary>
        /// Get a single bit.
        /// </summary>
        /// <param name="_this">  The byte[] to act on.</param>
        /// <param name="_idxSrc">  The begin offset.</param>
        /// <returns>true/false.</returns>
        public static bool GetBit(this byte[] _this, int _idxSrc)
        {
            // Bit 0 is the least significant bit of byte 0, and bit 9 is bit 1 of byte 1. Reads
            // past the end return false rather than throwing.
            if( _idxSrc < 0 )
                throw new ArgumentOutOfRangeException("_idxSrc");
            return ( _idxSrc / 8 < _this.Length ) && ( _this[_idxSrc / 8] & ( 1 << ( _idxSrc % 8 ) ) ) != 0;
        }

        /// <summary>
        /// Set a single bit.
        /// </summary>
        /// <param name="_this">    The byte[] to act on.</param>
        /// <param name="_idxDst">  Zero-based index of the source.</param>
        /// <param name="val">      true/false.</param>
        public static void SetBit( this byte[] _this, int _idxDst, bool val)
        {
            if( _idxDst < 0 )
                throw new ArgumentOutOfRangeException("_idxDst");
            // Unlike GetBit, a position past the end of the array throws IndexOutOfRangeException.
            var bitMask = (byte) ( 1 << ( _idxDst % 8 ) );
            _idxDst /= 8;
            if( val )
                _this[_idxDst] |= bitMask;
            else
                _this[_idxDst] &= (byte)~bitMask;
        }

        /// <summary>
        /// Get an arbitrary number of thinly packed bits.
        /// </summary>
        /// <param name="_this">  The byte[] to act on.</param>
        /// <param name="_idxSrc">  The begin offset.</param>
        /// <param name="_Len"> Number of bits. Maximum is sizeof( UInt64 ) * 8.</param>
        /// <returns>Requested bits, regardless of <see cref="System.BitConverter.IsLittleEndian"/>.</returns>
        public static UInt64 GetBits(this byte[] _this, int _idxSrc, int _Len)
        {
            if( _Len < 0 || _Len > sizeof(UInt64) * 8 )
                throw new ArgumentOutOfRangeException("_Len");
            UInt64 retval = 0;
            // Reads from the highest bit down, so bit _idxSrc ends up as the least significant
            // bit. For example {0x05} with (0, 3) gives 5.
            while( _Len > 0 )
            {
                retval <<= 1;
                if( _this.GetBit(_idxSrc + (--_Len)) )
                    retval |= 1;
            }
            return retval;
        }

        /// <summary>
        /// Set an arbitrary number of thinly packed bits.
        /// </summary>
        /// <param name="_this">  The byte[] to act on.</param>
        /// <param name="_Value">   The value to store.</param>
        /// <param name="_idxDst">  The index of the least significant bit.</param>
        /// <param name="_Len">     Number of bits. Maximum is sizeof( UInt64 ) * 8.</param>
        public static void SetBits(this byte[] _this, UInt64 _Value, int _idxDst, int _Len)
        {
            if( _Len < 0 || _Len > sizeof(UInt64) * 8 )
                throw new ArgumentOutOfRangeException("_Len");
            // Writes all _Len bits, so the higher bits in the range are cleared when the value is
            // smaller.
            while( 0 < _Len ) // Do not store too many bits, to not exceed the buffer.
            {
                _this.SetBit( _idxDst, ( _Value & 1 ) != 0 );
                _Value >>= 1;
                ++_idxDst;
                --_Len;
            }
        }

        /// <summary>
        /// Returns a little-endian byte from a byte[], or zero if outside array bounds.
        /// </summary>
        /// <param name="_this">  The byte[] to act on.</param>
        /// <param name="_idxSrc">      Zero-based index of the source.</param>
        /// <returns>Bits, or zero.</returns>
        public static byte GetByte(this byte[] _this, int _idxSrc)
        {
            // A negative index is not caught and throws.
            return (byte)(_idxSrc < _this.Length ? _this[_idxSrc] : 0);
        }

        /// <summary>
        /// Returns a little-endian Int16 from a byte[], or zero if outside array bounds.
        /// </summary>
        /// <param name="_this">  The byte[] to act on.</param>
        /// <param name="_idxSrc">      Zero-based index of the source.</param>
        /// <returns>Int16, or zero.</returns>
        public static Int32 GetInt16(this byte[] _this, int _idxSrc)
        {
            // Both bytes must exist. Otherwise the result is 0 rather than a partial value.
            if( _this.Length < _idxSrc + 2 )
                return 0;
            if( _idxSrc + 1 >= _this.Length )
                return 0;
            // Casting the high byte to SByte sign-extends it, so {0x00, 0x80} gives -32768 while
            // {0xFF, 0x7F} gives 32767.
            return ( ( (SByte)_this[_idxSrc + 1] << 8 ) | ( _this[_idxSrc] ) );
        }

        /// <summary>
        /// Stores an Int16 in a byte[] against its size.
        /// </summary>
        /// <param name="_this">  The byte[] to act on.</param>
        /// <param name="_idxDst"> Zero-based index of the destination.</param>
        /// <param name="val">Int16.</param>
        public static void SetInt16(this byte[] _this, int _idxDst, int val)
        {
            // Little-endian, low byte first. Only the low 16 bits of val are stored.
            _this[_idxDst] = (byte)val;
            _this[_idxDst + 1] = (byte)(val >> 8);
        }

        /// <summary>
        /// Returns a UInt16 from a byte[], or zero if outside array bounds.
        /// </summary>
        /// <param name="_this">  The byte[] to act on.</param>
        /// <param name="_idxSrc">      Zero-based index of the source.</param>
        /// <returns>UInt16, or zero.</returns>
        public static UInt32 GetUInt16(this byte[] _this, int _idxSrc)
        {
            if( _this.Length < _idxSrc + 2 )
                return 0;
            if( _idxSrc + 1 >= _this.Length )
                return 0;
            // No sign extension here, so {0x00, 0x80} gives 32768.
            return ( ( (UInt32)_this[_idxSrc + 1] << 8 ) | ( _this[_idxSrc] ) );
        }

        /// <summary>
        /// Stores a UInt16 in a byte[] against its size.
        /// </summary>
        /// <param name="_this">  The byte[] to act on.</param>
        /// <param name="_idxDst"> Zero-based index of the destination.</param>
        /// <param name="val">UInt16.</param>
        public static void SetUInt16(this byte[] _this, int _idxDst, int val)
        {
            _this[_idxDst] = (byte)val;
            _this[_idxDst + 1] = (byte)(val >> 8);
        }

        /// <summary>
        /// Returns an Int32 with up to 4 bytes' worth of bits from a byte[], or zero if outside array bounds.
        /// </summary>
        /// <param name="_this">  The byte[] to act on.</param>
        /// <param name="_idxSrc">  The begin offset.</param>
        /// <param name="_len">     Number of bytes no greater than 4.</param>
        /// <returns>Int32, or zero.</returns>
        public static Int32 GetInt32(this byte[] _this, int _idxSrc, int _len)
        {
            // An offset past the end, or a zero or negative length, gives 0 before the length
            // limit is checked.
            if( _this.Length <= _idxSrc || _len < 1 )
                return 0;
            if( _len > 4 )
                throw new ArgumentOutOfRangeException("_len>4");
            Int32 val = 0;
            // _len now indexes the top byte. If that byte is past the end, only the bytes that
            // exist are read and there is no sign extension. For example {0xFF} with (0, 2) gives
            // 255, but with (0, 1) it gives -1.
            if( _this.Length <= _idxSrc + --_len )
            {
                _len = _this.Length - _idxSrc;
            }
            else
            {
                // The top byte is sign-extended, so {0x34, 0x92} with length 2 gives 0xFFFF9234.
                val = (sbyte)_this[_idxSrc + _len];
            }
            // Lower bytes are ORed in from the top down, little-endian. For example {0x34, 0x12}
            // gives 0x1234.
            while( _len-- > 0 )
            {
                val <<= 8;
                val |= _this[_idxSrc + _len];
            }
            return val;
        }

        /// <summary>
        /// Stores an Int32 with up to 4 bytes' worth of bits in a byte[] against its size.
        /// </summary>
        /// <param name="_this">  The byte[] to act on.</param>
        /// <param name="_idxDst">  The begin offset.</param>
        /// <param name="_len">     Number of bytes to store. Cannot be greater than 4.</param>
        /// <param name="_src"> The Int32 value.</param>
        public static  void SetInt32(this byte[] _this, int _src, int _idxDst, int _len)
        {
            // A length of zero or less writes nothing. Writing past the end throws
            // IndexOutOfRangeException after the earlier bytes are already written.
            if( _len > 4 )
                throw new ArgumentOutOfRangeException("_len>4");
            // Writes the low _len bytes, low byte first. For example 0x1234 with length 1 stores
            // only 0x34.
            while( _len > 0 )
            {
                _this[_idxDst] = (byte)_src;
                _src >>= 8;
                --_len;
                ++_idxDst;
            }
        }

        /// <summary>
        /// Returns an Int64 with up to 8 bytes' worth of bits from a byte[], or zero if outside array bounds.
        /// </summary>
        /// <param name="_this">  The byte[] to act on.</param>
        /// <param name="_idxSrc">  The begin offset.</param>
        /// <param name="_len">     Max 8 bytes, min 1 byte.</param>
        /// <returns>Int64, or zero.</returns>
        public static Int64 GetInt64(this byte[] _this, int _idxSrc, int _len)
        {
            // Same truncation and sign rules as GetInt32, extended to 8 bytes.
            if( _this.Length <= _idxSrc || _len < 1 )
                return 0;
            if( _len > 8 )
                throw new ArgumentOutOfRangeException("_len>8");
            Int64 val = 0;
            if( _this.Length <= _idxSrc + --_len )
            {
                _len = _this.Length - _idxSrc;
            }
            else
            {
                // The top byte is sign-extended across all 64 bits.
                val = (sbyte)_this[_idxSrc + _len];
            }
            while( _len-- > 0 )
            {
                val <<= 8;
                val |= _this[_idxSrc + _len];
            }
            return val;
        }

        /// <summary>
        /// Stores an Int64 with up to 8 bytes' worth of bits in a byte[] against its size.
        /// </summary>
        /// <param name="_this">  The byte[] to act on.</param>
        /// <param name="_idxDst">  The begin offset.</param>
        /// <param name="_len">     Max 8 bytes, min 1 byte.</param>
        /// <param name="_src"> The Int64 value.</param>
        public static void SetInt64(this byte[] _this, Int64 _src, int _idxDst, int _len)
        {
            // Same rules as SetInt32. The arithmetic shift keeps the sign bits of a negative
            // value, which only matters if more bytes than the value needs are written.
            if( _len > 8 )
                throw new ArgumentOutOfRangeException("_len>8");
            while( _len > 0 )
            {
                _this[_idxDst] = (byte)_src;
                _src >>= 8;
                --_len;
                ++_idxDst;
            }
        }

        /// <summary>
        /// Returns an UInt32 with up to 4 bytes' worth of bits from a byte[], or zero if outside array bounds.
        /// </summary>
        /// <param name="_this">  The byte[] to act on.</param>
        /// <param name="_idxSrc">  The begin offset.</param>
        /// <param name="_len">     Max 4 bytes, min 1 byte.</param>
        /// <returns>UInt32, or zero.</returns>
        public static UInt32 GetUInt32(this byte[] _this, int _idxSrc, int _len)
        {
            // Same bounds rules as GetInt32, but the result is never sign-extended.
            if( _this.Length <= _idxSrc || _len < 1 )
                return 0;
            if( _len > 4 )
                throw new ArgumentOutOfRangeException("_len>4");
            UInt32 val = 0;
            if( _this.Length <= _idxSrc + --_len )
            {
                _len = _this.Length - _idxSrc;
            }
            else
            {
                // The top byte is taken unsigned, so {0xFF, 0xFF} with length 2 gives 65535.
                val = _this[_idxSrc + _len];
            }
            while( _len-- > 0 )
            {
                val <<= 8;
                val |= _this[_idxSrc + _len];
            }
            return val;
        }

        /// <summary>
        /// Stores an UInt32 with up to 4 bytes' worth of bits in a byte[] against its size.
        /// </summary>
        /// <param name="_this">  The byte[] to act on.</param>
        /// <param name="_idxDst">  The begin offset.</param>
        /// <param name="_len">     Max 4 bytes, min 1 byte.</param>
        /// <param name="_src"> The UInt32 value.</param>
        public static void SetUInt32(this byte[] _this, UInt32 _src, int _idxDst, int _len)
        {
            // Higher bytes of _src beyond _len are dropped silently.
            if( _len > 4 )
                throw new ArgumentOutOfRangeException("_len>4");
            while( _len > 0 )
            {
                _this[_idxDst] = (byte)_src;
                _src >>= 8;
                --_len;
                ++_idxDst;
            }
        }

        /// <summary>
        /// Returns an UInt64 with up to 8 bytes' worth of bits from a byte[], or zero if outside array bounds.
        /// </summary>
        /// <param name="_this">  The byte[] to act on.</param>
        /// <param name="_idxSrc">  The begin offset.</param>
        /// <param name="_len">     Max 8 bytes, min 1 byte.</param>
        /// <returns>UInt64, or zero.</returns>
        public static UInt64 GetUInt64(this byte[] _this, int _idxSrc, int _len)
        {
            // Unsigned form of GetInt64: out-of-range input gives 0, and a short array is read
            // partially.
            if( _this.Length <= _idxSrc || _len < 1 )
                return 0;
            if( _len > 8 )
                throw new ArgumentOutOfRangeException("_len>8");
            UInt64 val = 0;
            if( _this.Length <= _idxSrc + --_len )
            {
                _len = _this.Length - _idxSrc;
            }
            else
            {
                val = _this[_idxSrc + _len];
            }
            while( _len-- > 0 )
            {
                val <<= 8;
                val |= _this[_idxSrc + _len];
            }
            return val;
        }

        /// <summary>
        /// Stores an UInt64 with up to 8 bytes' worth of bits in a byte[] against its size.
        /// </summary>
        /// <param name="_this">  The byte[] to act on.</param>
        /// <param name="_idxDst">  The begin offset.</param>
        /// <param name="_len">     Max 8 bytes, min 1 byte.</param>
        /// <param name="_src"> The UInt64 value.</param>
        public static void SetUInt64(this byte[] _this, UInt64 _src, int _idxDst, int _len)
        {
            // Writes the low _len bytes little-endian, with the same partial-write behaviour on
            // overflow as SetInt32.
            if( _len > 8 )
                throw new ArgumentOutOfRangeException("_len>8");
            while( _len > 0 )
            {
                _this[_idxDst] = (byte)_src;
                _src >>= 8;
                --_len;
                ++_idxDst;
            }
        }
    }
}
