/*
 * Checks the fixed-width integer wrappers, the bit-field types, the byte-array read and write
 * helpers and the node-number predicates against byte patterns written as space-separated hex.
 * Each wrapper is tested in both directions: a value is cast into the wrapper and then to a byte
 * array, and the same bytes are parsed back through the raw constructor, so a mismatch on either
 * side fails. Values wider than the wrapper are expected to lose their high bytes. Signed reads
 * take their sign from the top byte that is actually present.
 */
using System;
using ATM_Lib;
using ATM_Lib.BMSP;
using ATM_Lib.VarComDef;
using Xunit;

namespace VZT.Tests.ATM
{
    public class DataTypeTests
    {
        /// <summary>
        /// Turns text such as "40 9C" into the bytes 0x40 and 0x9C, parsing each space-separated
        /// token as one hex byte.
        /// </summary>
        private static Byte[] Bytes(String _hex) => Array.ConvertAll(_hex.Split(' '), _b => Convert.ToByte(_b, 16));

        [Theory]
        [InlineData(2, -2, "FE FF", -2)]
        [InlineData(2, 40000, "40 9C", -25536)]
        [InlineData(3, 8388608, "00 00 80", -8388608)]
        [InlineData(3, -1, "FF FF FF", -1)]
        [InlineData(4, Int32.MinValue, "00 00 00 80", Int32.MinValue)]
        public void SignedTypes_LittleEndianWithSign(Int32 _width, Int32 _value, String _bytes, Int32 _readBack)
        {
            // The nested conditional picks the wrapper from the width; 40000 is 0x9C40, so two
            // bytes hold 40 9C in little-endian order, and read back as signed they give 40000 -
            // 65536 = -25536; likewise 0x800000 in three bytes has its top bit set and reads back
            // as -8388608.
            Byte[] raw = _width == 2 ? (INT_16)_value : _width == 3 ? (Byte[])(INT_24)_value : (INT_32)_value;
            Assert.Equal(Bytes(_bytes), raw);
            Int32 back = _width == 2 ? new INT_16(raw) : _width == 3 ? (Int32)new INT_24(raw) : new INT_32(raw);
            Assert.Equal(_readBack, back);
        }

        [Theory]
        [InlineData(2, 65537u, "01 00", 1u)]
        [InlineData(2, 65535u, "FF FF", 65535u)]
        [InlineData(3, 0x1000001u, "01 00 00", 1u)]
        [InlineData(4, UInt32.MaxValue, "FF FF FF FF", UInt32.MaxValue)]
        public void UnsignedTypes_LittleEndianWithoutSign(Int32 _width, UInt32 _value, String _bytes, UInt32 _readBack)
        {
            // Unsigned wrappers keep only the low bytes and add no sign: 65537 is 0x10001, so two
            // bytes hold 01 00 and read back as 1, and 0x1000001 in three bytes also reads back as
            // 1.
            Byte[] raw = _width == 2 ? (UINT_16)_value : _width == 3 ? (Byte[])(UINT_24)_value : (UINT_32)_value;
            Assert.Equal(Bytes(_bytes), raw);
            UInt32 back = _width == 2 ? new UINT_16(raw) : _width == 3 ? (UInt32)new UINT_24(raw) : new UINT_32(raw);
            Assert.Equal(_readBack, back);
        }

        [Fact]
        public void RawConstructors_NeedTheirBytes()
        {
            // A raw constructor is expected to refuse a buffer shorter than its width and a null
            // buffer, but to accept a longer one and read only its first bytes, so 34 12 FF gives
            // 0x1234.
            Assert.Throws<InvalidOperationException>(() => new INT_16(new Byte[1]));
            Assert.Throws<InvalidOperationException>(() => new UINT_24(new Byte[2]));
            Assert.Throws<ArgumentNullException>(() => new INT_32(null));
            Assert.Equal(0x1234u, (UInt32)new UINT_16(Bytes("34 12 FF")));
        }

        [Fact]
        public void BitTypes_KeepTheirWidth()
        {
            // The expected 9 has bits 0 and 3 set, and index 8 reads back false; together they pin
            // down how writes at indexes 8 and 32 land in an eight-bit value, and ToString prints
            // eight digits, most significant first.
            BITP_08 b8 = 0;
            b8[3] = true;
            b8[8] = true;
            b8[32] = true;
            Assert.Equal(9, (Int32)b8);
            Assert.False(b8[8]);
            Assert.Equal("00001001", b8.ToString());
            // Construction from a wider value keeps only the low eight bits, so 0x1FF becomes
            // 0xFF.
            Assert.Equal(0xFF, (Int32)new BITP_08(0x1FF));

            // From -1 every bit is set, yet the cast back gives 0xFFFF, so the sixteen-bit type
            // carries no sign; clearing index 15 removes the top bit to give 0x7FFF, while index
            // 16 reads false.
            BITP_16 b16 = new BITP_16(-1);
            Assert.Equal(0xFFFF, (Int32)b16);
            b16[16] = false;
            b16[15] = false;
            Assert.Equal(0x7FFF, (Int32)b16);
            Assert.False(b16[16]);
            Assert.Equal("0111111111111111", b16.ToString());
        }

        [Theory]
        [InlineData("FE FF", 0, 2, -2)]
        [InlineData("FF", 0, 2, 255)]
        [InlineData("00 34 12", 1, 2, 0x1234)]
        [InlineData("FF FF FF FF", 0, 4, -1)]
        [InlineData("FF", 1, 1, 0)]
        public void GetInt32_SignFromTheTopByteThatExists(String _bytes, Int32 _idx, Int32 _len, Int32 _expected)
        {
            // GetInt32 reads _len bytes little-endian from _idx and takes the sign from the
            // highest byte inside the array: a single FF asked for two bytes gives 255 because the
            // missing byte counts as zero, and index 1 of a one-byte array reads 0.
            Assert.Equal(_expected, Bytes(_bytes).GetInt32(_idx, _len));
        }

        [Fact]
        public void ByteArray_ReadWriteRules()
        {
            // Reads past the end count as zero bytes instead of failing, so GetInt64 over five
            // bytes of FF FF gives 0xFFFF and a one-byte array yields 0 from GetInt16; asking
            // GetInt32 for more than four bytes throws.
            Assert.Equal(65535u, Bytes("FF FF").GetUInt32(0, 2));
            Assert.Equal(0xFFFFL, Bytes("FF FF").GetInt64(0, 5));
            Assert.Equal(-1, Bytes("FF FF").GetInt16(0));
            Assert.Equal(0, Bytes("FF").GetInt16(0));
            Assert.Equal(0, Bytes("FF").GetByte(1));
            Assert.Throws<ArgumentOutOfRangeException>(() => Bytes("00").GetInt32(0, 5));

            Byte[] buf = new Byte[4];
            // The arguments are value, index and length, so the low three bytes of -2 go from
            // index 1 onward and byte 0 keeps its zero; a length of five is refused.
            buf.SetInt32(-2, 1, 3);
            Assert.Equal(Bytes("00 FE FF FF"), buf);
            Assert.Throws<ArgumentOutOfRangeException>(() => buf.SetUInt32(1, 0, 5));

            // Bits count from the least significant bit of byte 0, so bit 9 is bit 1 of byte 1 (FE
            // becomes FC); reading bit 32 past the end gives false, but a negative bit number
            // throws.
            buf.SetBit(9, false);
            buf.SetBit(0, true);
            Assert.Equal(Bytes("01 FC FF FF"), buf);
            Assert.True(buf.GetBit(0) && !buf.GetBit(9) && !buf.GetBit(32));
            Assert.Throws<ArgumentException>(() => buf.GetBit(-1));
        }

        [Theory]
        [InlineData(0, "")]
        [InlineData(1, "M")]
        [InlineData(30, "M")]
        [InlineData(0x11E, "M")]
        [InlineData(32, "SL")]
        [InlineData(127, "SL")]
        [InlineData(128, "DL")]
        [InlineData(191, "DL")]
        [InlineData(192, "R")]
        [InlineData(224, "G")]
        [InlineData(254, "G")]
        [InlineData(255, "")]
        [InlineData(0x1FF, "")]
        public void NodeID_Ranges(Int32 _node, String _kinds)
        {
            // Builds one letter per predicate so a single string shows every class a node number
            // falls in: 0, 255 and 0x1FF match nothing, 1, 30 and 0x11E match IsMaster, 32 and 127
            // match IsSSlave and IsSlave, 128 and 191 match IsDSlave and IsSlave, 192 matches
            // IsRandom, and 224 and 254 match IsGroup.
            String kinds = (NodeID.IsMaster(_node) ? "M" : "") + (NodeID.IsSSlave(_node) ? "S" : "") + (NodeID.IsDSlave(_node) ? "D" : "")
                + (NodeID.IsSlave(_node) ? "L" : "") + (NodeID.IsRandom(_node) ? "R" : "") + (NodeID.IsGroup(_node) ? "G" : "");
            Assert.Equal(_kinds, kinds);
        }
    }
}
