using System;
using System.Runtime.InteropServices;

namespace ATM_Lib
{
    public static class ExtensionsByteArray
    {
        /// <summary>
        /// Byte Buffer 에서 지정 위치에 있는 1~4바이트를 읽어 Int32 로 반환
        /// </summary>
        /// <param name="_buf">Source Byte Buffer</param>
        /// <param name="_idxSrc">Value 의 byte 위치</param>
        /// <param name="_len"></param>
        /// <exception cref="ArgumentOutOfRangeException">_len>4일 때 발생</exception>
        /// <returns>Return Int32 Value</returns>
        private static Int32 read_int32(byte[] _buf, int _idxSrc, int _len)
        {
            Int32 iRet = 0;
            Int32 iCnt = _buf.Length;

            if ((iCnt > _idxSrc) && (_len >= 1))
            {
                if ((uint)_len > 4) { throw new ArgumentOutOfRangeException("_len"); }
                if (_buf == null) { throw new ArgumentNullException("_this"); }

                iRet = 0;
                // From here _len is the index of the most significant byte relative to _idxSrc.
                // The loop below then collects only the lower bytes.
                _len -= 1;
                Int32 iIdx = _len + _idxSrc;
                // If the value runs past the buffer end, only the bytes that exist are read, and
                // none of them is treated as a sign byte. So buffer {0xFF}, idx 0, len 2 gives
                // 255, not -1.
                if (iCnt < iIdx + 1)
                {
                    _len = iCnt - _idxSrc;
                }
                else
                {
                    // The sbyte cast sign-extends the most significant byte. So the bytes FE FF
                    // with len 2 start at -1 and finish as 0xFE | (-1 << 8) = -2.
                    iRet = (sbyte)_buf[iIdx];
                }

                if (_len > 0)
                {
                    // This shifts in one lower byte per pass, from the high end down to _idxSrc. A
                    // byte is widened without sign, so only the top byte carries the sign.
                    do
                    {
                        _len -= 1;
                        iRet = _buf[_idxSrc + _len] | (iRet << 8);
                    } while (_len > 0);
                }

            }

            return iRet;
        }

        /// <summary>
        /// Byte Buffer 에서 지정 위치에 있는 1~8바이트를 읽어 Int64 로 반환
        /// </summary>
        /// <param name="_buf">Source Byte Buffer</param>
        /// <param name="_idxSrc">Value 의 byte 위치</param>
        /// <param name="_len"></param>
        /// <exception cref="ArgumentOutOfRangeException">_len>8일 때 발생</exception>
        /// <returns>Return Int64 Value</returns>
        private static Int64 read_int64(byte[] _buf, int _idxSrc, int _len)
        {
            Int64 iRet = 0;
            Int32 iCnt = _buf.Length;

            if ((iCnt > _idxSrc) && (_len >= 1))
            {
                if ((uint)_len > 8) { throw new ArgumentOutOfRangeException("_len"); }
                if (_buf == null) { throw new ArgumentNullException("_this"); }

                iRet = 0;
                _len -= 1;
                int iIdx = _len + _idxSrc;
                // A truncated read uses only the available bytes as unsigned. So 5 requested bytes
                // with 2 available give a value between 0 and 65535.
                if (iCnt < iIdx + 1)
                {
                    _len = iCnt - _idxSrc;
                }
                else
                {
                    iRet = (sbyte)_buf[iIdx];
                }

                if (_len > 0)
                {
                    do
                    {
                        _len -= 1;
                        iRet = _buf[_idxSrc + _len] | (iRet << 8);
                    } while (_len > 0);
                }

            }

            return iRet;
        }

        /// <summary>
        /// Byte Buffer 에서 지정 위치에 있는 1~4바이트를 읽어 UInt32 로 반환
        /// </summary>
        /// <param name="_buf">Source Byte Buffer</param>
        /// <param name="_idxSrc">Value 의 byte 위치</param>
        /// <param name="_len"></param>
        /// <exception cref="ArgumentOutOfRangeException">_len>4일 때 발생</exception>
        /// <returns>Return UInt32 Value</returns>
        private static UInt32 read_uint32(byte[] _buf, int _idxSrc, int _len)
        {
            UInt32 iRet = 0;
            Int32 iCnt = _buf.Length;

            if ((iCnt > _idxSrc) && (_len >= 1))
            {
                if ((uint)_len > 4) { throw new ArgumentOutOfRangeException("_len"); }
                if (_buf == null) { throw new ArgumentNullException("_this"); }

                iRet = 0;
                _len -= 1;
                Int32 iIdx = _len + _idxSrc;
                if (iCnt < iIdx + 1)
                {
                    _len = iCnt - _idxSrc;
                }
                else
                {
                    iRet = _buf[iIdx];
                }

                if (_len > 0)
                {
                    do
                    {
                        _len -= 1;
                        iRet = _buf[_idxSrc + _len] | (iRet << 8);
                    } while (_len > 0);
                }

            }

            return iRet;
        }

        /// <summary>
        /// Byte Buffer 에서 지정 위치에 있는 1~8바이트를 읽어 UInt64 로 반환
        /// </summary>
        /// <param name="_buf">Source Byte Buffer</param>
        /// <param name="_idxSrc">Value 의 byte 위치</param>
        /// <param name="_len"></param>
        /// <exception cref="ArgumentOutOfRangeException">_len>8일 때 발생</exception>
        /// <returns>Return UInt64 Value</returns>
        private static UInt64 read_uint64(byte[] _buf, int _idxSrc, int _len)
        {
            UInt64 iRet = 0;
            Int32 iCnt = _buf.Length;

            if ((iCnt > _idxSrc) && (_len >= 1))
            {
                if ((uint)_len > 8) { throw new ArgumentOutOfRangeException("_len"); }
                if (_buf == null) { throw new ArgumentNullException("_this"); }

                iRet = 0;
                _len -= 1;
                int iIdx = _len + _idxSrc;
                if (iCnt < iIdx + 1)
                {
                    _len = iCnt - _idxSrc;
                }
                else
                {
                    iRet = _buf[iIdx];
                }

                if (_len > 0)
                {
                    do
                    {
                        _len -= 1;
                        iRet = _buf[_idxSrc + _len] | (iRet << 8);
                    } while (_len > 0);
                }

            }

            return iRet;
        }

        /// <summary>
        /// Value를 Byte Buffer의 지정된 위치에 write
        /// </summary>
        /// <param name="_buf">Target Byte Buffer</param>
        /// <param name="_src">Write할 Value</param>
        /// <param name="_idxDst">Target Byte Buffer의 Index</param>
        /// <param name="_len"></param>
        /// <exception cref="ArgumentNullException">_buf가 NULL 일 때 발생</exception>
        /// <exception cref="ArgumentOutOfRangeException">_len>4일 때 발생</exception>
        private static void write_int32(byte[] _buf, Int32 _src, int _idxDst, int _len)
        {
            // The uint cast also rejects a negative _len, because it becomes a large unsigned
            // number. There is no bounds check on _idxDst, so writing past the end throws
            // IndexOutOfRangeException partway through the write.
            if ((uint)_len > 4) { throw new ArgumentOutOfRangeException("_len"); }
            if (_buf == null) { throw new ArgumentNullException("_buf"); }

            if (_len > 0)
            {
                do
                {
                    _buf[_idxDst] = (byte)_src;
                    // The arithmetic shift fills with sign bits for negative values. So -2 with
                    // len 3 writes FE FF FF, which read_int32 reads back as -2.
                    _src = _src >> 8;
                    _len -= 1;
                    _idxDst += 1;
                } while (_len > 0);

            }
        }

        /// <summary>
        /// Value를 Byte Buffer의 지정된 위치에 write
        /// </summary>
        /// <param name="_buf">Target Byte Buffer</param>
        /// <param name="_src">Write할 Value</param>
        /// <param name="_idxDst">Target Byte Buffer의 Index</param>
        /// <param name="_len"></param>
        /// <exception cref="ArgumentNullException">_buf가 NULL 일 때 발생</exception>
        /// <exception cref="ArgumentOutOfRangeException">_len>8일 때 발생</exception>
        private static void write_int64(byte[] _buf, Int64 _src, int _idxDst, int _len)
        {
            if ((uint)_len > 8) { throw new ArgumentOutOfRangeException("_len"); }
            if (_buf == null) { throw new ArgumentNullException("_buf"); }

            if (_len > 0)
            {
                do
                {
                    _buf[_idxDst] = (byte)_src;
                    _src = _src >> 8;
                    _len -= 1;
                    _idxDst += 1;
                } while (_len > 0);

            }
        }

        /// <summary>
        /// Value를 Byte Buffer의 지정된 위치에 write
        /// </summary>
        /// <param name="_buf">Target Byte Buffer</param>
        /// <param name="_src">Write할 Value</param>
        /// <param name="_idxDst">Target Byte Buffer의 Index</param>
        /// <param name="_len"></param>
        /// <exception cref="ArgumentNullException">_buf가 NULL 일 때 발생</exception>
        /// <exception cref="ArgumentOutOfRangeException">_len>4일 때 발생</exception>
        private static void write_uint32(byte[] _buf, UInt32 _src, int _idxDst, int _len)
        {
            if ((uint)_len > 4) { throw new ArgumentOutOfRangeException("_len"); }
            if (_buf == null) { throw new ArgumentNullException("_buf"); }

            if (_len > 0)
            {
                do
                {
                    _buf[_idxDst] = (byte)_src;
                    _src = _src >> 8;
                    _len -= 1;
                    _idxDst += 1;
                } while (_len > 0);

            }
        }

        /// <summary>
        /// Value를 Byte Buffer의 지정된 위치에 write
        /// </summary>
        /// <param name="_buf">Target Byte Buffer</param>
        /// <param name="_src">Write할 Value</param>
        /// <param name="_idxDst">Target Byte Buffer의 Index</param>
        /// <param name="_len"></param>
        /// <exception cref="ArgumentNullException">_buf가 NULL 일 때 발생</exception>
        /// <exception cref="ArgumentOutOfRangeException">_len>8일 때 발생</exception>
        private static void write_uint64(byte[] _buf, UInt64 _src, int _idxDst, int _len)
        {
            if ((uint)_len > 8) { throw new ArgumentOutOfRangeException("_len"); }
            if (_buf == null) { throw new ArgumentNullException("_buf"); }

            if (_len > 0)
            {
                do
                {
                    _buf[_idxDst] = (byte)_src;
                    _src = _src >> 8;
                    _len -= 1;
                    _idxDst += 1;
                } while (_len > 0);

            }
        }

        /// <summary>
        /// Byte Buffer의 Bit Index에 있는 Bit Value 반환
        /// </summary>
        /// <param name="_this">Source Byte Buffer</param>
        /// <param name="_idxSrc">Bit Value를 읽을 Byte Buffer의 Bit Index</param>
        /// <exception cref="ArgumentException">_idxSrc&lt;0일 때 발생</exception>
        /// <returns>Bit Value 반환</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool GetBit(this byte[] _this, int _idxSrc)
        {
            if (_idxSrc < 0) { throw new ArgumentException("_idxSrc"); }

            Int32 iIdx = _idxSrc / 8;

            return ((iIdx < _this.Length) && ((_this[iIdx] & (1 << (_idxSrc % 8))) != 0));
        }

        /// <summary>
        /// Byte Buffer의 지정된 위치에 Bit Value를 write
        /// </summary>
        /// <param name="_this">Target Byte Buffer</param>
        /// <param name="_idxDst">Target Byte Buffer의 Bit Index</param>
        /// <param name="val">Bit Value</param>
        /// <exception cref="ArgumentException">_idxDst&lt;0일 때 발생</exception>
        public static void SetBit(this byte[] _this, int _idxDst, [MarshalAs(UnmanagedType.U1)] bool val)
        {

            if (_idxDst < 0) { throw new ArgumentException("_idxDst"); }

            // The mask is taken before _idxDst is reduced to a byte index. Reversing these two
            // steps would take the bit position from the byte index.
            int mask = (int)(1U << (_idxDst % 8));
            _idxDst /= 8;
            if (val)
            {
                _this[_idxDst] |= (byte)mask;
                return;
            }
            // Clearing uses the complemented mask, so only the addressed bit changes and the other
            // 7 bits of the byte keep their values.
            _this[_idxDst] &= (byte)~mask;
        }

        /// <summary>
        /// Byte Buffer의 지정된 위치에 있는 Byte Value를 읽어 반환
        /// </summary>
        /// <param name="_this">Source Byte Buffer</param>
        /// <param name="_idxSrc">위치</param>
        /// <returns>_this[_idxSrc], 없으면 0</returns>
        public static byte GetByte(this byte[] _this, int _idxSrc)
        {
            // An index at or past the end yields 0. A negative index is not caught and throws from
            // the array access.
            return ((_idxSrc < _this.Length) ? _this[_idxSrc] : ((byte)0));
        }

        /// <summary>
        /// Byte Buffer의 지정된 위치에 있는 2바이트를 읽어 Int16으로 반환
        /// </summary>
        /// <param name="_this">Source Byte Buffer</param>
        /// <param name="_idxSrc">Value가 있는 Byte Buffer의 Index</param>
        /// <returns>Value</returns>
        public static Int16 GetInt16(this byte[] _this, int _idxSrc)
        {
            Int32 iRet;
            int iLen = _this.Length;

            // Both bytes must exist; otherwise the result is 0, with no partial read. This differs
            // from GetInt32, which uses whatever bytes are available.
            if (iLen < (_idxSrc + 2)) { return 0; }

            int iIdx = _idxSrc + 1;
            if (iIdx < iLen)
            {
                // The high byte is sign-extended. For example, 34 12 gives 0x1234, and FF FF gives
                // -1.
                iRet = ((sbyte)_this[iIdx] << 8) | _this[_idxSrc];
            }
            else
            {
                iRet = 0;
            }

            return (Int16)iRet;
        }

        /// <summary>
        /// Int16 value를 Byte Buffer의 지정된 위치에 write
        /// </summary>
        /// <param name="_this">Target Byte Buffer</param>
        /// <param name="_idxDst">Value를 write 할 Byte Buffer의 Byte Index. Byte Buffer 길이 보다 2 Byte만큼 작아야함</param>
        /// <param name="val">Write할 Value</param>
        public static void SetInt16(this byte[] _this, int _idxDst, int val)
        {
            _this[_idxDst] = (byte)val;
            _this[_idxDst + 1] = (byte)(val >> 8);
        }

        /// <summary>
        /// Byte Buffer의 지정된 위치에 있는 0~4바이트를 읽어 Int32로 반환
        /// </summary>
        /// <param name="_this">Source Byte Buffer</param>
        /// <param name="_idxSrc">Value가 있는 Byte Buffer의 Byte Index</param>
        /// <param name="_len">Value 읽을 길이(bytes)</param>
        /// <returns>Value</returns>
        public static Int32 GetInt32(this byte[] _this, int _idxSrc, int _len)
        {
            Int32 iRet;
            int iLen = _this.Length;

            if ((iLen > _idxSrc) && (_len >= 1))
            {
                iRet = read_int32(_this, _idxSrc, _len);
            }
            else
            {
                iRet = 0;
            }
            return iRet;
        }

        /// <summary>
        /// Int32 value를 Byte Buffer의 지정된 위치에 write
        /// </summary>
        /// <param name="_this">Target Byte Buffer</param>
        /// <param name="_src">Write할 Value</param>
        /// <param name="_idxDst">Value를 write 할 Byte Buffer의 Byte Index. Byte Buffer 길이 보다 _len 작아야 함</param>
        /// <param name="_len">Value를 write할 길이(bytes)</param>
        public static void SetInt32(this byte[] _this, Int32 _src, int _idxDst, int _len)
        {
            write_int32(_this, _src, _idxDst, _len);
        }

        /// <summary>
        /// Byte Buffer의 지정된 위치에 있는 0~8바이트를 읽어 Int64으로 반환
        /// </summary>
        /// <param name="_this">Source Byte Buffer</param>
        /// <param name="_idxSrc">Value가 있는 Byte Buffer의 Byte Index</param>
        /// <param name="_len">Value 읽을 길이(bytes)</param>
        /// <returns>Value</returns>
        public static Int64 GetInt64(this byte[] _this, int _idxSrc, int _len)
        {
            Int64 iRet;
            int iLen = _this.Length;

            if ((iLen > _idxSrc) && (_len >= 1))
            {
                iRet = read_int64(_this, _idxSrc, _len);
            }
            else
            {
                iRet = 0;
            }
            return iRet;
        }

        /// <summary>
        /// Int64 value를 Byte Buffer의 지정된 위치에 write
        /// </summary>
        /// <param name="_this">Target Byte Buffer</param>
        /// <param name="_src">Write할 Value</param>
        /// <param name="_idxDst">Value를 write 할 Byte Buffer의 Byte Index. Byte Buffer 길이 보다 _len 작아야 함</param>
        /// <param name="_len">Value를 write할 길이(bytes)</param>
        public static void SetInt64(this byte[] _this, Int64 _src, int _idxDst, int _len)
        {
            write_int64(_this, _src, _idxDst, _len);
        }
        /// <summary>
        /// Byte Buffer의 지정된 위치에 있는 0~4바이트를 읽어 UInt32로 반환
        /// </summary>
        /// <param name="_this">Source Byte Buffer</param>
        /// <param name="_idxSrc">Value가 있는 Byte Buffer의 Byte Index</param>
        /// <param name="_len">Value 읽을 길이(bytes)</param>
        /// <returns>Value</returns>
        public static UInt32 GetUInt32(this byte[] _this, int _idxSrc, int _len)
        {
            UInt32 iRet;
            int iLen = _this.Length;

            if ((iLen > _idxSrc) && (_len >= 1))
            {
                iRet = read_uint32(_this, _idxSrc, _len);
            }
            else
            {
                iRet = 0;
            }
            return iRet;
        }

        /// <summary>
        /// UInt32 value를 Byte Buffer의 지정된 위치에 write
        /// </summary>
        /// <param name="_this">Target Byte Buffer</param>
        /// <param name="_src">Write할 Value</param>
        /// <param name="_idxDst">Value를 write 할 Byte Buffer의 Byte Index. Byte Buffer 길이 보다 _len 작아야 함</param>
        /// <param name="_len">Value를 write할 길이(bytes)</param>
        public static void SetUInt32(this byte[] _this, UInt32 _src, int _idxDst, int _len)
        {
            write_uint32(_this, _src, _idxDst, _len);
        }

        /// <summary>
        /// Byte Buffer의 지정된 위치에 있는 0~8바이트를 읽어 UInt64로 반환
        /// </summary>
        /// <param name="_this">Source Byte Buffer</param>
        /// <param name="_idxSrc">Value가 있는 Byte Buffer의 Byte Index</param>
        /// <param name="_len">Value 읽을 길이(bytes)</param>
        /// <returns>Value</returns>
        public static UInt64 GetUInt64(this byte[] _this, int _idxSrc, int _len)
        {
            UInt64 iRet;
            int iLen = _this.Length;

            if ((iLen > _idxSrc) && (_len >= 1))
            {
                iRet = read_uint64(_this, _idxSrc, _len);
            }
            else
            {
                iRet = 0;
            }
            return iRet;
        }

        /// <summary>
        /// UInt64 value를 Byte Buffer의 지정된 위치에 write
        /// </summary>
        /// <param name="_this">Target Byte Buffer</param>
        /// <param name="_src">Write할 Value</param>
        /// <param name="_idxDst">Value를 write 할 Byte Buffer의 Byte Index. Byte Buffer 길이 보다 _len 작아야 함</param>
        /// <param name="_len">Value를 write할 길이(bytes)</param>
        public static void SetUInt64(this byte[] _this, UInt64 _src, int _idxDst, int _len)
        {
            write_uint64(_this, _src, _idxDst, _len);
        }
    }
}
