/*
 * Wraps a native helper, C_Helper, that lists USB devices and drives the SPI and RS485 channels of
 * a cable. _InfoList copies the driver's device list into managed _Info records, then removes
 * entries using _Filter predicates. SpiDevice and Rs485Device open a native handle by cable serial
 * in their constructors and pass it, cast to the native type, to every C_Helper call. They free it
 * in ReleaseComm, which both Dispose and the finalizer reach. Com_SPI adds SPI mode setup, packet
 * transfer and pin and LED control on top of SpiDevice. Each wrapper calls GC.KeepAlive(this)
 * after its native call, so the finalizer cannot release the handle while that call is still using
 * it.
 */
using System;
using System.Collections.Generic;

using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ATM_Lib
{
    public partial class ATM
    {
        /// <summary>
        /// IsOtherType compares these values with _Info.Type after a cast to UInt32, so member
        /// order sets the codes: Bm=0, Am=1, Ax100=2, eFTD_UNKNOWN=3, Ft2232C=4, Ft232R=5,
        /// Ft2232H=6, Ft4232H=7, D_ATM_SPI=8. Inserting or reordering members changes which devices
        /// a type filter keeps.
        /// </summary>
        public enum E_FT_DEVICE {
            Bm,
            Am,
            Ax100,
            eFTD_UNKNOWN,
            Ft2232C,
            Ft232R,
            Ft2232H,
            Ft4232H,
            D_ATM_SPI
        };

        /// <summary>
        /// Device-name prefixes passed to _Filter.IsOtherName.
        /// </summary>
        public static readonly String[] FilterNameATM = new String[] { "n/a", "ATMP08 O1", "ATMP08 O2" };
        public static readonly String[] FilterNameARN = new String[] { "" };

        /// <summary>
        /// The channel letter is compared with the last character of the device description in
        /// IsOtherChannel.
        /// </summary>
        public const char _ATMChannelSPI = 'A';
        /// <summary>
        /// Same rule as the SPI letter: a description ending in 'B' passes the channel check for
        /// this channel.
        /// </summary>
        public const char _ATMChannel485 = 'B';

        /// <summary>
        /// Passed to FilterType, Ft2232C keeps only entries whose Type equals 4.
        /// </summary>
        public const E_FT_DEVICE _ATMType = E_FT_DEVICE.Ft2232C;
        public const E_FT_DEVICE _ARNType = E_FT_DEVICE.Bm;
        #region _Info
        /// <summary>
        /// Managed copy of one native device-list node, built while the native array is still
        /// allocated.
        /// </summary>
        public class _Info
        {
            public UInt32 Type;
            public UInt32 ID;
            public String SN;
            public String Name;
            public IntPtr Handle;
            public UInt32 LocId;
            public UInt32 Flags;

            /// <summary>
            /// new String copies the characters up to the terminating zero, so SN and Name stay
            /// valid after Get frees the native array.
            /// </summary>
            public unsafe _Info(_ft_device_list_info_node* _r)
            {
                Type = _r->Type;
                ID = _r->ID;
                SN = new String(_r->SerialNumber);
                Name = new String(_r->Description);
                Handle = new IntPtr(_r->ftHandle);
                LocId = _r->LocId;
                Flags = _r->Flags;

                return;
            }// _Info() { }

            public Boolean IsOpened
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    // Bit 0 of Flags; for example, Flags = 2 gives false here, while Flags = 3
                    // gives true.
                    return (Flags & 0x00000001) != 0;
                }
            }// IsOpened { }

            public Boolean IsHighSpeed
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    // Bit 1 of Flags: Flags = 2 gives true, Flags = 1 gives false.
                    return ((Flags >> 1) & 0x00000001) != 0;
                }
            }// IsHighSpeed() { }
        };// _Info { }


        [System.Reflection.DefaultMember("Item")]
        public class _InfoList : List<_Info>
        {
            /// <summary>
            /// Replaces the contents with the devices the driver lists now; false when the list
            /// cannot be read.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe Boolean Get()
            {
                // Clearing first means a failed read leaves the list empty rather than holding
                // stale entries.
                Clear();
                UInt32 n;
                // The native call writes the entry count into n and returns an allocated node
                // array, or null on failure. When it returns null there is nothing to free.
                _ft_device_list_info_node* list = C_Helper.GetDeviceList(&n);
                if (list == null)
                {
                    return false;
                }
                // Every node is copied before the array is freed below; freeing it first would
                // leave _Info reading released memory.
                for (UInt32 i = 0; i < n; i++)
                {
                    Add(new _Info(&list[i]));
                }
                C_Helper.FreeMemory((SByte*)list);
                return true;
            }// Get() { }

            /// <summary>
            /// Keeps the devices of the given type.
            /// </summary>
            public void FilterType(E_FT_DEVICE _type)
            {
                // Only the type takes part here; IsOtherType returns true for non-matching
                // devices, and RemoveAll drops those.
                RemoveAll(new _Filter(_type, 0, null, null).IsOtherType);
            }// FilterType() { }

            /// <summary>
            /// Keeps the devices whose description starts with one of the names.
            /// </summary>
            public void FilterName(String[] _FilterName)
            {
                // The type and channel arguments are placeholders for this filter. _FilterName
                // must not be null, because IsOtherName iterates over it.
                RemoveAll(new _Filter(E_FT_DEVICE.eFTD_UNKNOWN, 0, _FilterName, null).IsOtherName);
            }// FilterName() { }

            /// <summary>
            /// Each IsOther* method serves as a Predicate&lt;_Info&gt; for RemoveAll. It returns
            /// true for a device that does not meet its criterion, so that device is removed. Only
            /// the field read by the chosen method matters.
            /// </summary>
            public struct _Filter
            {
                private E_FT_DEVICE type;
                private SByte chanell;
                private String[] FilterName;
                private String sn;

                public _Filter(E_FT_DEVICE _type, SByte _chanell, String[] _FilterName, String _sn)
                {
                    type = _type;
                    chanell = _chanell;
                    FilterName = _FilterName;
                    sn = _sn;
                }

                [return: MarshalAs(UnmanagedType.U1)]
                public Boolean IsOtherType(_Info _atm)
                {
                    return _atm.Type != (UInt32)type;
                }// IsOtherType() { }

                [return: MarshalAs(UnmanagedType.U1)]
                public Boolean IsOtherChannel(_Info _atm)
                {
                    // The channel byte is turned into a one-character string and matched against
                    // the end of the description. With 'A', "ATMP08 O1 A" is kept and "ATMP08 O1
                    // B" is removed.
                    return !_atm.Name.EndsWith(new String((Char)chanell, 1));
                }// IsOtherChannel() { }

                [return: MarshalAs(UnmanagedType.U1)]
                public Boolean IsOtherName(_Info _atm)
                {
                    // A device is kept as soon as any prefix matches. With FilterNameATM, "ATMP08
                    // O2 B" matches the third prefix, so this returns false.
                    // String.StartsWith(String) compares using the current culture.
                    foreach (String s in FilterName)
                    {
                        if (_atm.Name.StartsWith(s))
                        {
                            return false;
                        }
                    }

                    return true;
                }// IsOtherName() { }

                [return: MarshalAs(UnmanagedType.U1)]
                public Boolean IsOtherSN(_Info _atm)
                {
                    // Keeps serials that begin with sn; a null sn makes StartsWith throw
                    // ArgumentNullException.
                    return !_atm.SN.StartsWith(sn);
                }// IsOtherSN() { }
            }// _Filter { }
        }// _InfoList { }
        #endregion

        #region Com_SPI
        /// <summary>
        /// Every method casts the inherited m_comm handle to FTDI.CSPI* and returns the native
        /// result unchanged.
        /// </summary>
        public class Com_SPI : SpiDevice
        {
            public Com_SPI(String _CableSN)
                : base(_CableSN)
            {
            }
            /// <summary>
            /// Init and SetParams cast these values directly to FTDI.EMode, so their numbers
            /// (eM_none=0 through eM_LAST=5) pass through as they are.
            /// </summary>
            public enum EMode : uint
            {
                eM_none,
                eM_SPILIB,
                Pap,
                eM_SlowPAP,
                eM_TransWin,
                eM_LAST
            }// EMode { }

            #region foundation
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe Boolean Init(EMode _mode)
            {
                Boolean _b = C_Helper.SpiInit((FTDI.CSPI*)m_comm, (FTDI.EMode)_mode);
                // After reading m_comm, this method no longer uses this. Without KeepAlive, the
                // object could be finalized during the native call, and its finalizer would
                // release the handle that call is using.
                GC.KeepAlive(this);
                return _b;
            }// Init() { }
            #endregion //

            #region wrapper: SPILIB

            public unsafe UInt32 GetChunkLen()
            {
                UInt32 tmp = C_Helper.SpiGetChunkLen((FTDI.CSPI*)m_comm);
                GC.KeepAlive(this);
                return tmp;
            }// GetChunkLen() { }

            public unsafe UInt32 GetMicroPause()
            {
                UInt32 tmp = C_Helper.SpiGetMicroPause((FTDI.CSPI*)m_comm);
                GC.KeepAlive(this);
                return tmp;
            }

            /// <summary>
            /// Calls the same native function as SetMicroPause further down.
            /// </summary>
            public unsafe void SPILIB_SetMicroPause(UInt32 _MicroPause)
            {
                C_Helper.SpiSetMicroPause((FTDI.CSPI*)m_comm, _MicroPause);
                GC.KeepAlive(this);
            }

            /// <summary>
            /// Reads buf.Length bytes from address _Adr of command _Cmd of the SPI device _DevIdx into
            /// buf; _n is the number of attempts. False when the device does not answer.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe Boolean SPILIB_DoPacket(Byte _DevIdx, Byte _Cmd, UInt16 _Adr, ref Byte[] _buf, UInt32 _n)
            {
                Boolean _b;
                // fixed pins the array so the collector cannot move it while the native side
                // writes into it. _buf must not be null, because its Length is read. An empty
                // array gives a null pointer with length 0.
                fixed (Byte* p = _buf)
                {
                    _b = C_Helper.SpiDoPacket((FTDI.CSPI*)m_comm, _DevIdx, _Cmd, _Adr, p, (UInt32)_buf.Length, _n);
                }
                GC.KeepAlive(this);
                return _b;
            }// SPILIB_DoPacket() { }

            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe Boolean SetParams(UInt16 _ClockDiv, EMode _mode)
            {
                Boolean _b = C_Helper.SpiSetParams((FTDI.CSPI*)m_comm, _ClockDiv, (FTDI.EMode)_mode);
                GC.KeepAlive(this);
                return _b;
            }// SetParams() { }
            #endregion //

            #region wrapper: P816DA

            public unsafe void SetMicroPause(UInt32 _mPause)
            {
                C_Helper.SpiSetMicroPause((FTDI.CSPI*)m_comm, _mPause);
                GC.KeepAlive(this);
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe Boolean AddSendByteCommand(Byte _data)
            {
                Boolean _b = C_Helper.SpiAddSendByteCommand((FTDI.CSPI*)m_comm, _data);
                GC.KeepAlive(this);
                return _b;
            }// AddSendByteCommand() { }

            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe Boolean SetPins([MarshalAs(UnmanagedType.U1)] Boolean _bSPI, Byte _val, Byte _mask)
            {
                // Passes a count of 1, the same as calling the four-argument overload with _cnt =
                // 1.
                Boolean _b = C_Helper.SpiSetPins((FTDI.CSPI*)m_comm, _bSPI, _val, _mask, 1);
                GC.KeepAlive(this);
                return _b;
            }// SetPins() { }
            #endregion //

            #region wrapper FTDI
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe Boolean SetPins([MarshalAs(UnmanagedType.U1)] Boolean _bSPI, Byte _val, Byte _mask, UInt32 _cnt)
            {
                Boolean _b = C_Helper.SpiSetPins((FTDI.CSPI*)m_comm, _bSPI, _val, _mask, _cnt);
                GC.KeepAlive(this);
                return _b;
            }// SetPins() { }
            #endregion //

            #region extension
            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe Boolean BlinkLEDs(UInt32 _uTimeout, UInt32 _uCmd)
            {
                Boolean _b = C_Helper.SpiBlinkLEDs((FTDI.CSPI*)m_comm, _uTimeout, _uCmd);
                GC.KeepAlive(this);
                return _b;
            }// BlinkLEDs() { }


            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe Boolean _SlaveSelect(Byte _SlaveSelectMask)
            {
                Boolean _b = C_Helper.SpiSlaveSelect((FTDI.CSPI*)m_comm, _SlaveSelectMask);
                GC.KeepAlive(this);
                return _b;
            }// _SlaveSelect() { }


            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe Boolean _Connect([MarshalAs(UnmanagedType.U1)] Boolean _b)
            {
                // The Boolean is passed through as the requested state; the result is whether the
                // native call succeeded.
                Boolean _r = C_Helper.SpiConnect((FTDI.CSPI*)m_comm, _b);
                GC.KeepAlive(this);
                return _r;
            }// _Connect() { }

            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe Boolean _SetLED_A([MarshalAs(UnmanagedType.U1)] Boolean _b)
            {
                Boolean _r = C_Helper.SpiSetLedA((FTDI.CSPI*)m_comm, _b);
                GC.KeepAlive(this);
                return _r;
            }// _SetLED_A() { }

            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe Boolean _SetLED_B([MarshalAs(UnmanagedType.U1)] Boolean _b)
            {
                Boolean _r = C_Helper.SpiSetLedB((FTDI.CSPI*)m_comm, _b);
                GC.KeepAlive(this);
                return _r;
            }// _SetLED_B() { }

            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe Boolean _SetRSPG([MarshalAs(UnmanagedType.U1)] Boolean _b)
            {
                Boolean _r = C_Helper.SpiSetRspg((FTDI.CSPI*)m_comm, _b);
                GC.KeepAlive(this);
                return _r;
            }// _SetRSPG() { }

            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe Boolean _SetCLK([MarshalAs(UnmanagedType.U1)] Boolean _b)
            {
                Boolean _r = C_Helper.SpiSetClk((FTDI.CSPI*)m_comm, _b);
                GC.KeepAlive(this);
                return _r;
            }// _SetCLK() { }

            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe Boolean _SetMOSI([MarshalAs(UnmanagedType.U1)] Boolean _b)
            {
                Boolean _r = C_Helper.SpiSetMosi((FTDI.CSPI*)m_comm, _b);
                GC.KeepAlive(this);
                return _r;
            }// _SetMOSI() { }


            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe Boolean _SetLED_AB([MarshalAs(UnmanagedType.U1)] Boolean _A, [MarshalAs(UnmanagedType.U1)] Boolean _B)
            {
                // Sets both LED states in one native call, not one call per LED.
                Boolean _r = C_Helper.SpiSetLedAB((FTDI.CSPI*)m_comm, _A, _B);
                GC.KeepAlive(this);
                return _r;
            }// _SetLED_AB() { }
            #endregion //
        }// Com::SPI { }
        #endregion

        #region Rs485Device
        public partial class Rs485Device : IDisposable
        {
            /// <summary>
            /// Native handle from Rs485Open, cast to FTDI.CBase* for the shared operations; it is
            /// null after ReleaseComm.
            /// </summary>
            public unsafe FTDI.CATM.Rs485Handle* m_comm;

            /// <summary>
            /// Opens the RS485 channel (B) of the cable; IsOpened tells whether it succeeded.
            /// </summary>
            public unsafe Rs485Device(String _CableSN)
            {
                CableSN = _CableSN;
                // The constructor does not check the open result; callers read IsOpened
                // afterwards.
                m_comm = C_Helper.Rs485Open(_CableSN);
                GC.KeepAlive(this);
            }// Rs485Device() { }

            /// <summary>
            /// The pointer is set to null after release, so later calls pass null rather than a
            /// freed address.
            /// </summary>
            public unsafe void ReleaseComm()
            {
                C_Helper.BaseRelease((FTDI.CBase*)m_comm);
                m_comm = null;
                GC.KeepAlive(this);
            }// ReleaseComm() { }

            private void _Dispose()
            {
                ReleaseComm();
                return;
            }// _Dispose() { }

            #region foundation
            public unsafe Boolean IsOpened
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    // Queries the native side on every read rather than caching the state.
                    Boolean _b = C_Helper.BaseIsOpened((FTDI.CBase*)m_comm);
                    GC.KeepAlive(this);
                    return _b;
                }
            }// IsOpened { }

            /// <summary>
            /// Get-only auto-property, assigned only in the constructor.
            /// </summary>
            public String CableSN
            {
                get;
            }// CableSN { }

            public unsafe UInt32 BitRate
            {
                get 
                {
                    UInt32 _rate = C_Helper.BaseGetBitRate((FTDI.CBase*)m_comm);
                    GC.KeepAlive(this);
                    return _rate;
                }
            }// BitRate() { }

            public String[] DeviceFilterName
            {
                get;
                set;
            }// DeviceFilterName() { }

            public String DeviceFilterSN
            {
                get;
                set;
            }// DeviceFilterSN() { }

            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe Boolean Purge([MarshalAs(UnmanagedType.U1)] Boolean bIn, [MarshalAs(UnmanagedType.U1)] Boolean bOut)
            {
                Boolean _b = C_Helper.BasePurge((FTDI.CBase*)m_comm, bIn, bOut);
                GC.KeepAlive(this);
                return _b;
            }// Purge() { }
            #endregion // 

            #region IDisposable

            /// <summary>
            /// Releases the handle whatever _bDisposing is. The object holds only the native
            /// handle, so the finalizer path has the same work to do.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean _bDisposing)
            {
                _Dispose();

                return;
            }// Dispose() { }

            public void Dispose()
            {
                Dispose(true);
                // Suppressing finalization after the release stops the finalizer from releasing a
                // second time.
                GC.SuppressFinalize(this);

                return;
            }// Dispose() { }

            /// <summary>
            /// Releases the handle when Dispose was never called.
            /// </summary>
            ~Rs485Device()
            {
                Dispose(false);
            }
            #endregion //
        }// Rs485Device { }
        #endregion

        #region SpiDevice
        public partial class SpiDevice : IDisposable
        {
            /// <summary>
            /// Same lifetime rules as Rs485Device.m_comm, but the handle comes from SpiOpen and
            /// Com_SPI casts it to FTDI.CSPI*.
            /// </summary>
            public unsafe FTDI.CATM.SpiHandle* m_comm;

            /// <summary>
            /// Opens the SPI channel (A) of the cable; IsOpened tells whether it succeeded.
            /// </summary>
            public unsafe SpiDevice(String _CableSN)
            {
                CableSN = _CableSN;
                // As with Rs485Device, success is reported only through IsOpened.
                m_comm = C_Helper.SpiOpen(_CableSN);
                GC.KeepAlive(this);
            }// SpiDevice() { }

            /// <summary>
            /// Clears the pointer after the native release, the same as Rs485Device.ReleaseComm.
            /// </summary>
            public unsafe void ReleaseComm()
            {
                C_Helper.BaseRelease((FTDI.CBase*)m_comm);
                m_comm = null;
                GC.KeepAlive(this);
            }// ReleaseComm() { }

            #region foundation
            public unsafe Boolean IsOpened
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    Boolean _b = C_Helper.BaseIsOpened((FTDI.CBase*)m_comm);
                    GC.KeepAlive(this);
                    return _b;
                }
            }// IsOpened { }

            public String CableSN
            {
                get;
            }// CableSN { }

            public unsafe UInt32 BitRate
            {
                get
                {
                    UInt32 _rate = C_Helper.BaseGetBitRate((FTDI.CBase*)m_comm);
                    GC.KeepAlive(this);
                    return _rate;
                }
            }// BitRate() { }

            public String[] DeviceFilterName
            {
                get;
                set;
            }// DeviceFilterName() { }

            public String DeviceFilterSN
            {
                get;
                set;
            }// DeviceFilterSN() { }

            [return: MarshalAs(UnmanagedType.U1)]
            public unsafe Boolean Purge([MarshalAs(UnmanagedType.U1)] Boolean bIn, [MarshalAs(UnmanagedType.U1)] Boolean bOut)
            {
                Boolean _b = C_Helper.BasePurge((FTDI.CBase*)m_comm, bIn, bOut);
                GC.KeepAlive(this);
                return _b;
            }// Purge() { }
            #endregion // 

            #region IDisposable
            private void _Dispose()
            {
                ReleaseComm();
                return;
            }// _Dispose() { }

            /// <summary>
            /// Releases regardless of _bDisposing, for the same reason as in Rs485Device.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean _bDisposing)
            {
                _Dispose();

                return;
            }// Dispose() { }

            public void Dispose()
            {
                Dispose(true);
                // Prevents a second release by the finalizer after an explicit Dispose.
                GC.SuppressFinalize(this);

                return;
            }// Dispose() { }

            ~SpiDevice()
            {
                Dispose(false);
            }
            #endregion //
        }// SpiDevice { }
        #endregion
    }// class ATM { }
}
