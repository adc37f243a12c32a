using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO.Ports;

namespace ATM_Lib
{
    namespace VarComDef
    {

        // ------------------------------------------------------------------------------------
        // Type to support bit access in C#
        // ------------------------------------------------------------------------------------
        /// <summary>
        /// value type; no memory allocation overhead or boxing/unboxing needed 
        /// 8-bit 
        /// V:1.1;D:2014.12.21
        /// </summary>
        public struct BITP_08
        {
            private volatile byte RawData;

            /// <summary>
            /// true if bit in RawData is on, false if bit in RawData is off
            /// </summary>
            /// <param name="bit"></param>
            /// <returns></returns>
            public bool this[uint bit]
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    // Bit 0 is the least significant bit. C# masks an int shift count to its low
                    // five bits, so bits 8 to 31 always read false here, and bit 32 wraps back to
                    // bit 0.
                    return (RawData & (1 << (int)bit)) == 0 ? false : true;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    // Casting the mask to byte drops anything above bit 7, so setting or clearing
                    // bits 8 to 31 leaves RawData unchanged. Bit numbers of 32 or more wrap as in
                    // the getter.
                    int Mask = 1 << (int)bit;
                    if (value)
                        RawData |= (byte)Mask;
                    else
                        RawData &= (byte)~Mask;
                }
            }

            /// <summary>
            /// construction from above mentioned unsigned type
            /// </summary>
            /// <param name="_RawData"></param>
            public BITP_08(uint _RawData) { RawData = (byte)_RawData; }
            /// <summary>
            /// Only the low 8 bits are kept, so -1 gives 0xFF and 0x1FF also gives 0xFF.
            /// </summary>
            public BITP_08(int _RawData) { RawData = (byte)_RawData; }

            /// <summary>
            /// ToString() override
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {

                // Shows the most significant bit first and is padded to 8 digits, so 5 prints as
                // 00000101.
                string strVal = Convert.ToString(this.RawData, 2).PadLeft(8, '0');
                return strVal;
            }


            #region implicit conversion methods ------------------------------------------
            /// <summary>
            /// implicit conversion to (int)
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator int(BITP_08 _src)
            {
                return (int)_src.RawData;
            }

            /// <summary>
            /// implicit conversion to (uint)
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator uint(BITP_08 _src)
            {
                return (uint)_src.RawData;
            }

            /// <summary>
            /// implicit conversion from (uint)
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator BITP_08(uint _src)
            {
                BITP_08 obj;
                // Only the low 8 bits of the source are kept, so 256 gives 0.
                obj.RawData = (byte)_src;
                return (obj);
            }

            /// <summary>
            /// implicit conversion from (int)
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator BITP_08(int _src)
            {
                BITP_08 obj;
                // Only the low 8 bits are kept, so negative numbers wrap; -1 gives all bits set.
                obj.RawData = (byte)_src;
                return (obj);
            }
            #endregion
        }
        // ------------------------------------------------------------------------------------
        /// <summary>
        /// value type; no memory allocation overhead or boxing/unboxing needed 
        /// 16-bit 
        /// V:1.1;D:2014.12.21
        /// </summary>
        public struct BITP_16
        {
            private volatile ushort RawData;

            /// <summary>
            /// true if bit in RawData is on, false if bit in RawData is off
            /// </summary>
            /// <param name="bit"></param>
            /// <returns></returns>
            public bool this[uint bit]
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    // The same shift-count rule as the 8-bit type applies: bits 16 to 31 read
                    // false, and bit 32 wraps to bit 0.
                    return (RawData & (1 << (int)bit)) == 0 ? false : true;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    // Casting the mask to ushort drops bits above 15, so those bit numbers leave
                    // RawData unchanged.
                    int Mask = 1 << (int)bit;
                    if (value)
                        RawData |= (ushort)Mask;
                    else
                        RawData &= (ushort)~Mask;
                }
            }

            /// <summary>
            /// construction from above mentioned unsigned type
            /// </summary>
            /// <param name="_RawData"></param>
            public BITP_16(uint _RawData) { RawData = (ushort)_RawData; }
            /// <summary>
            /// Only the low 16 bits are kept, so -1 gives 0xFFFF.
            /// </summary>
            public BITP_16(int _RawData) { RawData = (ushort)_RawData; }

            /// <summary>
            /// ToString() override
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {

                // Shows the most significant bit first and is padded to 16 digits.
                string strVal = Convert.ToString(this.RawData, 2).PadLeft(16, '0');
                return strVal;
            }


            #region implicit conversion methods ------------------------------------------
            /// <summary>
            /// implicit conversion to (int)
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator int(BITP_16 _src)
            {
                return (int)_src.RawData;
            }

            /// <summary>
            /// implicit conversion to (uint)
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator uint(BITP_16 _src)
            {
                return (uint)_src.RawData;
            }

            /// <summary>
            /// implicit conversion from (uint)
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator BITP_16(uint _src)
            {
                BITP_16 obj;
                // Only the low 16 bits are kept, so 0x10001 gives 1.
                obj.RawData = (ushort)_src;
                return (obj);
            }

            /// <summary>
            /// implicit conversion from (int)
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator BITP_16(int _src)
            {
                BITP_16 obj;
                obj.RawData = (ushort)_src;
                return (obj);
            }
            #endregion
        }

        // ------------------------------------------------------------------------------------
        /// <summary>
        /// value type; no memory allocation overhead or boxing/unboxing needed
        /// 
        /// signed 16 bit integer; value range : -32768 ~ 32767
        /// constructions; Little Endian byte ordering; LSB..MSB ~ IDX0..IDX1
        /// 
        /// V:1.1;D:2025.02.04; C#-NET
        /// V:1.0;D:2018.07.13; VisualStudio-2015
        /// </summary>
        public struct INT_16
        {
            /// <summary>
            /// Byte order is fixed: b0 is the low byte and b1 the high byte. This order must match
            /// the array layout in GetByteArray and in the byte[] constructor.
            /// </summary>
            private volatile byte b0;
            private volatile byte b1;

            /// <summary>
            /// construction from (int)_Value
            /// </summary>
            /// <param name="_Value"></param>
            public INT_16(int _Value) { b0 = (byte)_Value; b1 = (byte)(_Value >> 8); }

            /// <summary>
            /// construction from byte[] _Raw
            /// </summary>
            /// <param name="_Raw"></param>
            public INT_16(byte[] _Raw)
            {
                if (_Raw == null) throw new ArgumentNullException(nameof(_Raw));
                // Only the first two bytes are read, and any extra bytes are ignored. A null array
                // and a short array throw different exception types.
                if (_Raw.Length < 2) throw new InvalidOperationException("INT_16: _Raw.Length < 2");
                b0 = _Raw[0];
                b1 = _Raw[1];
            }

            /// <summary>
            /// constructor definition : composition of two byte values
            /// </summary>
            /// <param name="_b0"></param>
            /// <param name="_b1"></param>
            public INT_16(byte _b0, byte _b1) { b0 = _b0; b1 = _b1; }


            #region implicit conversion methods

            /// <summary>
            /// implicit conversion to (int)
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator int(INT_16 _src)
            {
                // Sign-extends through Value, so the result always lies from -32768 to 32767.
                return (_src.Value);
            }

            /// <summary>
            /// implicit conversion to byte[2]
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator byte[](INT_16 _src)
            {
                return (_src.GetByteArray());
            }

            /// <summary>
            /// implicit conversion from (int)_src
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator INT_16(int _src)
            {
                INT_16 obj;
                obj.b0 = (byte)_src;
                // Bits above 15 are dropped, so values outside the signed 16-bit range wrap. For
                // example, 40000 reads back as -25536.
                obj.b1 = (byte)(_src >> 8);
                return (obj);
            }
            #endregion


            // get 2byte array
            public byte[] GetByteArray()
            {
                // A new array is returned on every call, so changing it does not affect this
                // value.
                byte[] RetVal = new byte[2];
                RetVal[0] = b0;
                RetVal[1] = b1;
                return (RetVal);
            }

            /// <summary>
            /// The multi-byte value is read and written one volatile byte at a time, never as a
            /// single unit.
            /// </summary>
            public int Value
            {
                get
                {
                    int RetValue;
                    // The sbyte cast sign-extends the high byte. With b1 = 0xFF and b0 = 0xFE, the
                    // result is -2. If b1 were cast as a plain byte, negative values would read
                    // back as 65534.
                    RetValue = (sbyte)b1;
                    RetValue <<= 8;
                    // b0 widens as an unsigned byte, so its bits do not disturb the sign bits
                    // already in place.
                    RetValue |= b0;
                    return (RetValue);
                }
                set
                {
                    b0 = (byte)value;
                    // Only the low 16 bits are stored. The arithmetic shift carries the sign into
                    // b1 for negative input.
                    b1 = (byte)(value >> 8);
                }
            }

            public override string ToString()
            {
                // The value is printed in decimal and then in hex. The x4 specifier sets a minimum
                // width only, so a negative value prints all 8 hex digits; -2 prints as "-2,
                // fffffffe".
                return (System.String.Format("{0}, {1:x4}", Value,
                                                            Value));
            }
        }

        // ------------------------------------------------------------------------------------
        /// <summary>
        /// value type; no memory allocation overhead or boxing/unboxing needed
        /// 
        /// unsigned 16 bit integer; value range : 0 ~ 65535
        /// constructions; Little Endian byte ordering; LSB..MSB ~ IDX0..IDX1
        /// 
        /// V:1.1;D:2025.02.04; C#-NET
        /// V:1.0;D:2018.07.13; VisualStudio-2015
        /// </summary>
        public struct UINT_16
        {
            private volatile byte b0;
            private volatile byte b1;

            /// <summary>
            /// construction from (uint)_Value
            /// </summary>
            /// <param name="_Value"></param>
            public UINT_16(uint _Value) { b0 = (byte)_Value; b1 = (byte)(_Value >> 8); }

            /// <summary>
            /// construction from byte[] _Raw
            /// </summary>
            /// <param name="_Raw"></param>
            public UINT_16(byte[] _Raw)
            {
                if (_Raw == null) throw new ArgumentNullException(nameof(_Raw));
                // Only the first two bytes are read, and any extra bytes are ignored.
                if (_Raw.Length < 2) throw new InvalidOperationException("UINT_16: _Raw.Length < 2");
                b0 = _Raw[0];
                b1 = _Raw[1];
            }

            /// <summary>
            /// constructor definition : composition of two byte values
            /// </summary>
            /// <param name="_b0"></param>
            /// <param name="_b1"></param>
            public UINT_16(byte _b0, byte _b1) { b0 = _b0; b1 = _b1; }


            #region implicit conversion methods

            /// <summary>
            /// implicit conversion to (uint)
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator uint(UINT_16 _src)
            {
                return (_src.Value);
            }

            /// <summary>
            /// implicit conversion to byte[2]
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator byte[](UINT_16 _src)
            {
                return (_src.GetByteArray());
            }

            /// <summary>
            /// implicit conversion from (uint)_src
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator UINT_16(uint _src)
            {
                UINT_16 obj;
                obj.b0 = (byte)_src;
                // Bits above 15 are dropped, so 65536 gives 0 and 65537 gives 1.
                obj.b1 = (byte)(_src >> 8);
                return (obj);
            }
            #endregion


            // get 2byte array
            public byte[] GetByteArray()
            {
                byte[] RetVal = new byte[2];
                RetVal[0] = b0;
                RetVal[1] = b1;
                return (RetVal);
            }

            /// <summary>
            /// The result is always from 0 to 65535, because neither byte is sign-extended.
            /// </summary>
            public uint Value
            {
                get
                {
                    uint RetValue;
                    RetValue = b1;
                    RetValue <<= 8;
                    RetValue |= b0;
                    return (RetValue);
                }
                set
                {
                    b0 = (byte)value;
                    b1 = (byte)(value >> 8);
                }
            }

            public override string ToString()
            {
                // Both values are non-negative, so the hex part is always 4 digits. For example,
                // 300 prints as "300, 012c".
                return (System.String.Format("{0}, {1:x4}", Value,
                                                            Value));
            }
        }


        // ------------------------------------------------------------------------------------
        /// <summary>
        /// value type; no memory allocation overhead or boxing/unboxing needed
        /// 
        /// signed 24 bit integer; value range : -8388608 ~ 8388607
        /// constructions; Little Endian byte ordering; LSB..MSB ~ IDX0..IDX2
        /// 
        /// V:1.1;D:2025.02.04; C#-NET
        /// V:1.0;D:2018.07.13; VisualStudio-2015
        /// </summary>
        public struct INT_24
        {
            private volatile byte b0;
            private volatile byte b1;
            private volatile byte b2;

            /// <summary>
            /// construction from (int)_Value
            /// </summary>
            /// <param name="_Value"></param>
            public INT_24(int _Value) : this()
            {
                // Bits above 23 are dropped. For example, 8388608 reads back as -8388608.
                Value = _Value;
            }

            /// <summary>
            /// construction from byte[] _Raw
            /// </summary>
            /// <param name="_Raw"></param>
            public INT_24(byte[] _Raw)
            {
                if (_Raw == null) throw new ArgumentNullException(nameof(_Raw));
                // Only the first three bytes are read, and any extra bytes are ignored.
                if (_Raw.Length < 3) throw new InvalidOperationException("INT_24: _Raw.Length < 3");
                b0 = _Raw[0];
                b1 = _Raw[1];
                b2 = _Raw[2];
            }

            /// <summary>
            /// constructor definition : composition of three byte values
            /// </summary>
            /// <param name="_b0"></param>
            /// <param name="_b1"></param>
            /// <param name="_b2"></param>
            public INT_24(byte _b0, byte _b1, byte _b2) { b0 = _b0; b1 = _b1; b2 = _b2; }


            #region implicit conversion methods

            /// <summary>
            /// implicit conversion to (int)
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator int(INT_24 _src)
            {
                return (_src.Value);
            }

            /// <summary>
            /// implicit conversion to byte[3]
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator byte[](INT_24 _src)
            {
                return (_src.GetByteArray());
            }

            /// <summary>
            /// implicit conversion from (int)_src
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator INT_24(int _src)
            {
                // The struct must be fully assigned before its Value setter can be called on a
                // local, which is why it is initialised with default first.
                INT_24 obj = default(INT_24);
                obj.Value = _src;
                return (obj);
            }
            #endregion


            // get 3byte array
            public byte[] GetByteArray()
            {
                byte[] RetVal = new byte[3];
                RetVal[0] = b0;
                RetVal[1] = b1;
                RetVal[2] = b2;
                return (RetVal);
            }

            public int Value
            {
                get
                {
                    int RetValue;
                    // The sign is taken from bit 7 of b2. Bytes 00 00 80 give -8388608, and FF FF
                    // FF give -1.
                    RetValue = (sbyte)b2;
                    RetValue <<= 8;
                    RetValue |= b1;
                    RetValue <<= 8;
                    RetValue |= b0;
                    return (RetValue);
                }
                set
                {
                    b0 = (byte)value;
                    b1 = (byte)(value >> 8);
                    // The arithmetic shift gives b2 = 0xFF for any negative input that is within
                    // range.
                    b2 = (byte)(value >> 16);
                }
            }

            public override string ToString()
            {
                // A negative value prints 8 hex digits, not 6, because x6 only sets a minimum
                // width.
                return (System.String.Format("{0}, {1:x6}", Value,
                                                            Value));
            }
        }



        // ------------------------------------------------------------------------------------
        /// <summary>
        /// value type; no memory allocation overhead or boxing/unboxing needed
        /// 
        /// unsigned 24 bit integer; value range : 0 ~ 16777215
        /// constructions; Little Endian byte ordering; LSB..MSB ~ IDX0..IDX2
        /// 
        /// V:1.1;D:2025.02.04; C#-NET
        /// V:1.0;D:2018.07.13; VisualStudio-2015
        /// </summary>
        public struct UINT_24
        {
            private volatile byte b0;
            private volatile byte b1;
            private volatile byte b2;

            /// <summary>
            /// construction from (uint)_Value
            /// </summary>
            /// <param name="_Value"></param>
            public UINT_24(uint _Value) : this()
            {
                // Bits above 23 are dropped. For example, 0x1000001 is stored as 1.
                Value = _Value;
            }

            /// <summary>
            /// construction from byte[] _Raw
            /// </summary>
            /// <param name="_Raw"></param>
            public UINT_24(byte[] _Raw)
            {
                if (_Raw == null) throw new ArgumentNullException(nameof(_Raw));
                // Only the first three bytes are read, and any extra bytes are ignored.
                if (_Raw.Length < 3) throw new InvalidOperationException("UINT_24: _Raw.Length < 3");
                b0 = _Raw[0];
                b1 = _Raw[1];
                b2 = _Raw[2];
            }

            /// <summary>
            /// constructor definition : composition of three byte values
            /// </summary>
            /// <param name="_b0"></param>
            /// <param name="_b1"></param>
            /// <param name="_b2"></param>
            public UINT_24(byte _b0, byte _b1, byte _b2) { b0 = _b0; b1 = _b1; b2 = _b2; }


            #region implicit conversion methods

            /// <summary>
            /// implicit conversion to (uint)
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator uint(UINT_24 _src)
            {
                return (_src.Value);
            }

            /// <summary>
            /// implicit conversion to byte[3]
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator byte[](UINT_24 _src)
            {
                return (_src.GetByteArray());
            }

            /// <summary>
            /// implicit conversion from (uint)_src
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator UINT_24(uint _src)
            {
                // Initialising with default lets the Value setter be called on a fully assigned
                // local.
                UINT_24 obj = default(UINT_24);
                obj.Value = _src;
                return (obj);
            }
            #endregion


            // get 3byte array
            public byte[] GetByteArray()
            {
                byte[] RetVal = new byte[3];
                RetVal[0] = b0;
                RetVal[1] = b1;
                RetVal[2] = b2;
                return (RetVal);
            }

            public uint Value
            {
                get
                {
                    uint RetValue;
                    // The result always lies from 0 to 16777215.
                    RetValue = b2;
                    RetValue <<= 8;
                    RetValue |= b1;
                    RetValue <<= 8;
                    RetValue |= b0;
                    return (RetValue);
                }
                set
                {
                    b0 = (byte)value;
                    b1 = (byte)(value >> 8);
                    b2 = (byte)(value >> 16);
                }
            }

            public override string ToString()
            {
                return (System.String.Format("{0}, {1:x6}", Value,
                                                            Value));
            }
        }



        // ------------------------------------------------------------------------------------
        /// <summary>
        /// value type; no memory allocation overhead or boxing/unboxing needed
        /// 
        /// signed 32 bit integer; value range :-2147483648 ~ 2147483647
        /// constructions; Little Endian byte ordering; LSB..MSB ~ IDX0..IDX3
        /// 
        /// V:1.1;D:2025.02.04; C#-NET
        /// V:1.0;D:2018.07.13; VisualStudio-2015
        /// </summary>
        public struct INT_32
        {
            private volatile byte b0;
            private volatile byte b1;
            private volatile byte b2;
            private volatile byte b3;

            /// <summary>
            /// construction from (int)_Value
            /// </summary>
            /// <param name="_Value"></param>
            public INT_32(int _Value) : this()
            {
                Value = _Value;
            }

            /// <summary>
            /// construction from byte[] _Raw
            /// </summary>
            /// <param name="_Raw"></param>
            public INT_32(byte[] _Raw)
            {
                if (_Raw == null) throw new ArgumentNullException(nameof(_Raw));
                // Only the first four bytes are read, and any extra bytes are ignored.
                if (_Raw.Length < 4) throw new InvalidOperationException("INT_32: _Raw.Length < 4");
                b0 = _Raw[0];
                b1 = _Raw[1];
                b2 = _Raw[2];
                b3 = _Raw[3];
            }

            /// <summary>
            /// constructor definition : composition of four byte values
            /// </summary>
            /// <param name="_b0"></param>
            /// <param name="_b1"></param>
            /// <param name="_b2"></param>
            /// <param name="_b3"></param>
            public INT_32(byte _b0, byte _b1, byte _b2, byte _b3) { b0 = _b0; b1 = _b1; b2 = _b2; b3 = _b3; }


            #region implicit conversion methods

            /// <summary>
            /// implicit conversion to (int)
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator int(INT_32 _src)
            {
                return (_src.Value);
            }

            /// <summary>
            /// implicit conversion to byte[4]
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator byte[](INT_32 _src)
            {
                return (_src.GetByteArray());
            }

            /// <summary>
            /// implicit conversion from (int)_src
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator INT_32(int _src)
            {
                // Initialising with default lets the Value setter be called on a fully assigned
                // local.
                INT_32 obj = default(INT_32);
                obj.Value = _src;
                return (obj);
            }
            #endregion


            // get 4byte array
            public byte[] GetByteArray()
            {
                byte[] RetVal = new byte[4];
                RetVal[0] = b0;
                RetVal[1] = b1;
                RetVal[2] = b2;
                RetVal[3] = b3;
                return (RetVal);
            }

            public int Value
            {
                get
                {
                    int RetValue;
                    // The sbyte cast sets the sign of the whole int. The later shifts do not check
                    // for overflow, so bytes 00 00 00 80 give -2147483648.
                    RetValue = (sbyte)b3;
                    RetValue <<= 8;
                    RetValue |= b2;
                    RetValue <<= 8;
                    RetValue |= b1;
                    RetValue <<= 8;
                    RetValue |= b0;
                    return (RetValue);
                }
                set
                {
                    b0 = (byte)value;
                    b1 = (byte)(value >> 8);
                    b2 = (byte)(value >> 16);
                    // All 32 bits fit in the four bytes, so every int value round-trips exactly.
                    b3 = (byte)(value >> 24);
                }
            }

            public override string ToString()
            {
                return (System.String.Format("{0}, {1:x8}", Value,
                                                            Value));
            }
        }


        // ------------------------------------------------------------------------------------
        /// <summary>
        /// value type; no memory allocation overhead or boxing/unboxing needed
        /// 
        /// unsigned 32 bit integer; value range : 0 ~ 4294967295
        /// constructions; Little Endian byte ordering; LSB..MSB ~ IDX0..IDX3
        /// 
        /// V:1.1;D:2025.02.04; C#-NET
        /// V:1.0;D:2018.07.13; VisualStudio-2015
        /// </summary>
        public struct UINT_32
        {
            private volatile byte b0;
            private volatile byte b1;
            private volatile byte b2;
            private volatile byte b3;

            /// <summary>
            /// construction from (uint)_Value
            /// </summary>
            /// <param name="_Value"></param>
            public UINT_32(uint _Value) : this()
            {
                Value = _Value;
            }

            /// <summary>
            /// construction from byte[] _Raw
            /// </summary>
            /// <param name="_Raw"></param>
            public UINT_32(byte[] _Raw)
            {
                if (_Raw == null) throw new ArgumentNullException(nameof(_Raw));
                // Only the first four bytes are read, and any extra bytes are ignored.
                if (_Raw.Length < 4) throw new InvalidOperationException("UINT_32: _Raw.Length < 4");
                b0 = _Raw[0];
                b1 = _Raw[1];
                b2 = _Raw[2];
                b3 = _Raw[3];
            }

            /// <summary>
            /// constructor definition : composition of four byte values
            /// </summary>
            /// <param name="_b0"></param>
            /// <param name="_b1"></param>
            /// <param name="_b2"></param>
            /// <param name="_b3"></param>
            public UINT_32(byte _b0, byte _b1, byte _b2, byte _b3) { b0 = _b0; b1 = _b1; b2 = _b2; b3 = _b3; }


            #region implicit conversion methods

            /// <summary>
            /// implicit conversion to (uint)
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator uint(UINT_32 _src)
            {
                return (_src.Value);
            }

            /// <summary>
            /// implicit conversion to byte[4]
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator byte[](UINT_32 _src)
            {
                return (_src.GetByteArray());
            }

            /// <summary>
            /// implicit conversion from (uint)_src
            /// </summary>
            /// <param name="_src"></param>
            /// <returns></returns>
            public static implicit operator UINT_32(uint _src)
            {
                // Initialising with default lets the Value setter be called on a fully assigned
                // local.
                UINT_32 obj = default(UINT_32);
                obj.Value = _src;
                return (obj);
            }
            #endregion


            // get 4byte array
            public byte[] GetByteArray()
            {
                byte[] RetVal = new byte[4];
                RetVal[0] = b0;
                RetVal[1] = b1;
                RetVal[2] = b2;
                RetVal[3] = b3;
                return (RetVal);
            }

            public uint Value
            {
                get
                {
                    uint RetValue;
                    // The value is built without sign extension, so bytes FF FF FF FF give
                    // 4294967295.
                    RetValue = b3;
                    RetValue <<= 8;
                    RetValue |= b2;
                    RetValue <<= 8;
                    RetValue |= b1;
                    RetValue <<= 8;
                    RetValue |= b0;
                    return (RetValue);
                }
                set
                {
                    b0 = (byte)value;
                    b1 = (byte)(value >> 8);
                    b2 = (byte)(value >> 16);
                    b3 = (byte)(value >> 24);
                }
            }

            public override string ToString()
            {
                // The value is printed in decimal and then as 8 hex digits. For example, 255
                // prints as "255, 000000ff".
                return (System.String.Format("{0}, {1:x8}", Value,
                                                            Value));
            }
        }

    }   // end of namespace ATM_Lib.VarComDef
}       // end of namespace ATM_Lib
