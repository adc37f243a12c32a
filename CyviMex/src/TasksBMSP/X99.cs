/*
 * Packs the shutdown REQ session's flags and value into a 10-byte buffer and unpacks them again,
 * so ShutDownMaster can set the request bits on the outgoing object and read the master's reply
 * bits from the incoming one.
 */
using ATM_Lib.BMSP;
using System;
using System.Runtime.InteropServices;

namespace CyviMex.TasksBMSP
{
    /// <summary>
    /// Data of the REQ session of ShutDownMaster, 10 bytes little-endian: byte 0 flags (bit 0 pEnF,
    /// bit 1 EnPrSlave), byte 1 zero, bytes 2..5 Value, bytes 6..9 zero.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class X99 : DataStruct
    {
        public const int Size = 10;

        private volatile byte Flags;

        public int Value { get; set; }

        public bool pEnF
        {
            get => (Flags & 1) != 0;
            // Only bit 0 changes, so EnPrSlave and any other bits received in byte 0 are kept.
            set => Flags = (byte)(value ? Flags | 1 : Flags & ~1);
        }

        public bool EnPrSlave
        {
            get => (Flags & 2) != 0;
            set => Flags = (byte)(value ? Flags | 2 : Flags & ~2);
        }

        public override bool ArrayToStruct(byte[] _buf)
        {
            // A null or short buffer leaves every field unchanged.
            if (_buf == null || _buf.Length < Size)
                return false;
            Flags = _buf[0];
            Value = BitConverter.ToInt32(_buf, 2);
            return true;
        }

        public override bool ArrayFromStruct(out byte[] _buf)
        {
            SetTmpArrayLength(Size);
            // Bytes 1 and 6..9 go out as zero whatever TmpArray held before.
            Array.Clear(TmpArray, 0, Size);
            TmpArray[0] = Flags;
            BitConverter.GetBytes(Value).CopyTo(TmpArray, 2);
            _buf = TmpArray;
            return true;
        }
    }
}
