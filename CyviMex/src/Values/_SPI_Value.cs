/*
 * Models values read from devices over SPI. Each object holds a device index, a command byte and
 * an address, reads a raw byte buffer through Com_SPI and raises ValueChanged when the bytes or
 * their validity change. _SPI_Value keeps the buffers and the Active, Optional and CommError
 * flags, and _SPI_ValueI adds the read-and-compare step. The leaf classes decode the buffer into a
 * plain number, a value scaled by 0.1, a whole part with thousandths, or a configuration record.
 * The configuration value tries a 24-byte and then a 16-byte record, adds an optional extension,
 * checks a subtractive checksum and resolves the config ID against a device table.
 */
using ATM_Lib;
using static ATM_Lib.ATM;
using BriviNo.Extensions;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using VarComDef = ATM_Lib.VarComDef;

namespace CyviMex.Values
{
    public abstract class _SPI_Value<T> : _Value<T>, IValue_SPI
        where T : struct, IEquatable<T>
    {
        protected readonly byte DevIdx;
        protected readonly byte Cmd;
        protected readonly ushort Adr;

        /// <summary>
        /// buf holds the latest raw bytes and bufOld the bytes from the read before, which
        /// ProcessSPIBuf compares to decide whether a change event is due.
        /// </summary>
        protected byte[] buf;
        protected byte[] bufOld;

        protected bool bOptional = false;
        protected bool bActive = false;
        protected bool bCommError = false;

        public abstract bool ProcessSPI(Com_SPI _comm);

        protected _SPI_Value(byte _DevIdx, byte _Cmd, ushort _Adr, uint _len, bool _bOptional)
        {
            DevIdx = _DevIdx;
            Cmd = _Cmd;
            Adr = _Adr;
            buf = new byte[_len];
            bufOld = new byte[_len];

            bOptional = _bOptional;
        }

        public byte[] ValueBuf
        {
            get
            {
                // Returns the live array rather than a copy; a later read may fill it or, in
                // SPI_ValueI_Cfg, replace it with another array.
                lock (this)
                {
                    return buf;
                }
            }
        }

        public bool Optional
        {
            get
            {
                lock (this) { return bOptional; }
            }
        }

        public bool CommError
        {
            get
            {
                lock (this) { return bCommError; }
            }
        }

        public bool Active
        {
            get
            {
                lock (this) { return bActive; }
            }
            // The event is raised outside the lock and only when the flag actually changes, so
            // setting the same value twice raises nothing.
            set
            {
                bool b = false;
                lock (this)
                {
                    if (bActive != value)
                    {
                        bActive = value;
                        b = true;
                    }
                }
                if (b)
                {
                    InvokeValueChanged();
                }
            }
        }

        /// <summary>
        /// Zeroes the bytes and drops validity; ValueChanged fires only on the valid-to-invalid
        /// transition, so repeated calls stay silent.
        /// </summary>
        public void InvalidateData()
        {
            Array.Clear(buf, 0, buf.Length);

            bufOld[0] = 0xFF;

            if (bValid)
            {
                bValid = false;
                InvokeValueChanged();
            }
        }

        public void ForceInvokeValueChanged()
        {
            InvokeValueChanged();
        }
    }


    public abstract class _SPI_ValueI<T> : _SPI_Value<T>, IValueI<T>
        where T : struct, IEquatable<T>
    {
        public abstract int ValueInt { get; }

        protected _SPI_ValueI(byte _DevIdx, byte _Cmd, ushort _Adr, uint _len, bool _bOptional)
            : base(_DevIdx, _Cmd, _Adr, _len, _bOptional)
        {

        }

        public bool Valid
        {
            get
            {
                lock (this)
                {
                    return bValid;
                }
            }
        }

        public T Value
        {
            get
            {
                lock (this)
                {
                    return tValue;
                }
            }
        }

        /// <summary>
        /// Snapshots the previous bytes and validity, reads into buf, and reports a change when any
        /// byte differs or validity flipped. For example, two successful reads returning the same
        /// bytes give false, while a failed read after a good one gives true even with identical
        /// bytes. CommError follows the transport result of this read.
        /// </summary>
        protected bool ProcessSPIBuf(Com_SPI _comm)
        {
            Array.Copy(buf, bufOld, buf.Length);

            var vOld = bValid;

            bValid = _comm.SPILIB_DoPacket(DevIdx, Cmd, Adr, ref buf, 1);
            bCommError = !bValid;

            return !buf.SequenceEqual(bufOld) || (bValid != vOld);
        }

        /// <summary>
        /// This default raises the event without decoding anything; the subclasses below decode buf
        /// into tValue before raising it.
        /// </summary>
        public override bool ProcessSPI(Com_SPI _comm)
        {
            if (ProcessSPIBuf(_comm))
            {
                InvokeValueChanged();
            }

            return bValid;
        }
    }

    public class SPI_ValueI_Num : _SPI_ValueI<uint>
    {
        public SPI_ValueI_Num(byte _DevIdx, byte _Cmd, ushort _Adr, uint _len, bool _bOptional = false)
            : base(_DevIdx, _Cmd, _Adr, _len, _bOptional)
        {

        }

        public override int ValueInt
        {
            get
            {
                // The cast is unchecked, so raw values above int.MaxValue come out negative.
                return (int)Value;
            }
        }

        public override bool ProcessSPI(Com_SPI _comm)
        {
            if (ProcessSPIBuf(_comm))
            {
                // Decoding happens only when ProcessSPIBuf reports a change, so tValue keeps its
                // last decoded value while the bytes stay the same.
                lock (this) { tValue = _ByteArray.GetUInt32(buf, 0, 4); }

                InvokeValueChanged();
            }

            return bValid;
        }
    }

    public class SPI_ValueI_Press : _SPI_ValueI<decimal>
    {
        public SPI_ValueI_Press(byte _DevIdx, byte _Cmd, ushort _Adr)
            : base(_DevIdx, _Cmd, _Adr, 1, false)
        {

        }

        public override int ValueInt
        {
            get
            {
                return (int)Value;
            }
        }

        public override bool ProcessSPI(Com_SPI _comm)
        {
            if (ProcessSPIBuf(_comm))
            {
                // The raw reading is scaled by 0.1: a raw 1234 gives 123.4, which ValueInt then
                // truncates to 123.
                lock (this) { tValue = (0.1m) * (_ByteArray.GetUInt32(buf, 0, 4)); }

                InvokeValueChanged();
            }

            return bValid;
        }
    }

    public class SPI_ValueI_KM : _SPI_ValueI<decimal>
    {
        public SPI_ValueI_KM(byte _DevIdx, byte _Cmd, ushort _Adr)
            : base(_DevIdx, _Cmd, _Adr, 5, false)
        {

        }

        public override int ValueInt
        {
            get
            {
                return (int)(Value * 1000);
            }
        }

        public override bool ProcessSPI(Com_SPI _comm)
        {
            if (ProcessSPIBuf(_comm))
            {
                // The first three bytes form the whole part and the last two the thousandths, both
                // most significant byte first. For example, 00 00 0A 01 F4 gives 10 + 0.500 =
                // 10.5, so ValueInt reports 10500.
                uint b = (uint)(buf[0] << 16 | buf[1] << 8 | buf[2]);
                uint e = (uint)(buf[3] << 8 | buf[4]);

                lock (this) { tValue = b + (0.001m * e); }

                InvokeValueChanged();
            }

            return bValid;
        }
    }

    public class SPI_ValueI_Cfg : _SPI_ValueI<SPI_ValueI_Cfg._ValueStruct>
    {
        /// <summary>
        /// Equality covers all three fields, so records that differ only in Diam are not equal.
        /// </summary>
        public struct _ValueStruct : IEquatable<_ValueStruct>
        {
            public uint CfgID;

            public uint IRC;

            public uint Diam;

            public bool Equals(_ValueStruct other)
                =>
                   CfgID == other.CfgID
                && IRC == other.IRC
                && Diam == other.Diam;
        }

        /// <summary>
        /// Packed with no alignment gaps, so it maps byte for byte onto the 16-byte record: fields
        /// of 2+2+3+1+1+3+3+1 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private class _CfgBytes_V1
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] chkSum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] kolV;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] kolS;

            public byte cfgID;
            public byte cfgBy;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] cfgDate;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] locoNum;

            public byte flags;
        }

        /// <summary>
        /// Second record layout, also packed with Pack = 1; chkSum again occupies the first two
        /// bytes, which the checksum check in ProcessSPI relies on.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private class _CfgBytes_V2
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] chkSum;

            public byte verStruct;

            public VarComDef.UINT_16 cfgBy;

            public VarComDef.UINT_16 diam;

            public byte cfgID;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] cfgDate;

            public byte __pad_1;

            public VarComDef.UINT_24 locoNum;

            public VarComDef.UINT_16 flags;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public byte[] __pad_2;
        }

        #region Implement

        private const uint CFG_BYTESv1_SIZE = 16;
        private const uint CFG_BYTESv2_SIZE = 24;

        private readonly BriviNo.MAP.TablesIni.EDeviceType DeviceType;

        public override int ValueInt
        {
            get
            {
                return (int)Value.Diam;
            }
        }

        private byte[] tmpBufV1 = new byte[CFG_BYTESv1_SIZE];
        private byte[] tmpBufV2 = new byte[CFG_BYTESv2_SIZE];

        private byte[] tmpExtLen = new byte[2];
        private byte[] tmpExtData = new byte[2];

        /// <summary>
        /// Reads use command 4 at address 2; the initial 16-byte buffer is replaced by whichever
        /// record size a later read returns.
        /// </summary>
        public SPI_ValueI_Cfg(byte _DevIdx, BriviNo.MAP.TablesIni.EDeviceType _DeviceType)
            : base(_DevIdx, 4, 2, CFG_BYTESv1_SIZE, false)
        {
            DeviceType = _DeviceType;
        }

        /// <summary>
        /// Looks the ID up in the table for this device type; on a miss, both ID and IRC are zeroed
        /// and the false result makes the whole parse fail.
        /// </summary>
        private bool ProcessCfgID(ref _ValueStruct tValueNew, uint _cfgID)
        {
            if (BriviNo.MAP.TablesIni.Instance.CfgDevs[DeviceType].TryGetValue(_cfgID, out var tItem))
            {
                tValueNew.CfgID = _cfgID;
                tValueNew.IRC = tItem.unTicksPerRound;
                return true;
            }
            else
            {
                tValueNew.CfgID = 0;
                tValueNew.IRC = 0;
                return false;
            }
        }

        /// <summary>
        /// Chooses the layout by buffer length, so only 16 or 24 bytes can parse; any other length
        /// returns false.
        /// </summary>
        private bool ParseBuf(ref _ValueStruct tValueNew, byte[] _buf)
        {
            switch ((uint)_buf.Length)
            {
                case CFG_BYTESv1_SIZE:
                    {
                        var item = _Marshal.MarshalToClass<_CfgBytes_V1>(_buf);

                        if (ProcessCfgID(ref tValueNew, item.cfgID))
                        {
                            const double factor_kol = 102943.70807283034;

                            // Two diameter estimates are derived from the 16-bit kolV and 24-bit
                            // kolS counts, both little-endian, and must agree within 1.1; the
                            // rounded kolV estimate is kept. Because factorB is taken before the
                            // PPRD scaling, agreement needs kolv ≈ 0.072·kols for other devices
                            // and kolv ≈ 0.072·kols/2.56 for PPRD.
                            double factor = factor_kol / (10 * tValueNew.IRC);
                            double factorB = factor * 0.072;

                            if (DeviceType == BriviNo.MAP.TablesIni.EDeviceType.PPRD)
                            {
                                factor *= 2.56;
                            }

                            ushort kolv = (ushort)(item.kolV[0] | (item.kolV[1] << 8));
                            int kols = (item.kolS[0]) | (item.kolS[1] << 8) | (item.kolS[2] << 16);

                            double diamC = kolv / factorB;
                            double diamR = kols / factor;

                            if (Math.Abs(diamR - diamC) < 1.1)
                            {
                                tValueNew.Diam = (uint)Math.Round(diamC);
                                return true;
                            }
                        }
                    }
                    break;

                case CFG_BYTESv2_SIZE:
                    {
                        var item = _Marshal.MarshalToClass<_CfgBytes_V2>(_buf);

                        if (ProcessCfgID(ref tValueNew, item.cfgID))
                        {
                            // Version 2 carries the diameter directly, so no cross-check is made.
                            tValueNew.Diam = item.diam;
                            return true;
                        }
                    }
                    break;
            }

            return false;
        }

        public override bool ProcessSPI(Com_SPI _comm)
        {
            // buf may point to a 16- or 24-byte array depending on the last read, so bufOld is
            // recreated whenever the sizes differ.
            if (buf.Length != bufOld.Length)
            {
                bufOld = (byte[])buf.Clone();
            }
            else
            {
                Array.Copy(buf, bufOld, buf.Length);
            }

            var tValueNew = new _ValueStruct();

            bool b;

            // The 24-byte record is tried first, and the 16-byte one only if that read fails. buf
            // then references the temporary array itself, so the next read into it overwrites buf
            // in place.
            b = _comm.SPILIB_DoPacket(DevIdx, Cmd, Adr, ref tmpBufV2, 2);
            if (b)
            {
                buf = tmpBufV2;
            }
            else
            {
                b = _comm.SPILIB_DoPacket(DevIdx, Cmd, Adr, ref tmpBufV1, 2);
                if (b)
                {
                    buf = tmpBufV1;
                }
            }

            // The second byte of the length register is taken as the total record length, and only
            // the part beyond the main record is fetched; for example, a total of 20 after a
            // 16-byte record reads 4 extension bytes. A failed length read, or a length that is
            // not larger, clears tmpExtData, so no extension enters the checksum.
            if (b) // Read data extension
            {
                // 0x00  VAR_UINT_8[2] Длина области расширения в байтах
                // 0x04  VAR_UINT_8[2] Область расширения
                if (_comm.SPILIB_DoPacket(DevIdx, 0x00, 0x0005, ref tmpExtLen, 2) && (tmpExtLen[1] > buf.Length))
                {
                    if (tmpExtData == null || (tmpExtData.Length != tmpExtLen[1] - buf.Length))
                    {
                        tmpExtData = new byte[tmpExtLen[1] - buf.Length];
                    }

                    if (!_comm.SPILIB_DoPacket(DevIdx, 0x04, 0x0004, ref tmpExtData, 2))
                    {
                        b = false;
                    }
                }
                else
                {
                    tmpExtData = null;
                }
            }

            // CommError reflects only the transport reads; checksum or parse failures below
            // invalidate the value without setting it.
            bCommError = !b;

            if (b)
            {
                // The stored checksum is little-endian in the first two bytes. The computed one
                // starts at 0xFFFF and subtracts every later byte and every extension byte with
                // 16-bit wraparound; for example, bytes summing to 300 give 65235 (0xFED3), stored
                // as D3 FE.
                var chkSumRead = (ushort)(buf[0] | (buf[1] << 8));
                var chkSumCalc = ushort.MaxValue;

                foreach (var v in buf.Skip(2))
                {
                    chkSumCalc -= v;
                }

                if (tmpExtData != null)
                {
                    foreach (var v in tmpExtData)
                    {
                        chkSumCalc -= v;
                    }
                }

                b = chkSumRead == chkSumCalc;
            }


            if (b)
            {
                b = ParseBuf(ref tValueNew, buf);
            }

            // Any failure, whether transport, checksum or parse, clears the buffer and drops
            // validity; otherwise the decoded struct is stored as valid through Set.
            if (!b)
            {
                InvalidateData();
            }
            else
            {
                Set(true, tValueNew);
            }

            return bValid;
        }
        #endregion
    }
}
