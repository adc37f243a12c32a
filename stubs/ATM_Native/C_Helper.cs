// STAND-IN: replaces the native helper functions of ATM_Lib over the FTDI driver (device list,
// channel handles, SPI channel). The SPI channel reads the simulated SPI devices (Units.cs).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

using ATM_Native;

internal static unsafe class C_Helper
{
    private const UInt32 SpiChunkLen = 64;
    private const UInt32 SpiBaseClock = 6000000;

    /// <summary>
    /// The device list as one native block (free it with FreeMemory); *_count gets its length.
    /// </summary>
    internal static _ft_device_list_info_node* GetDeviceList(UInt32* _count)
    {
        List<Channel> list = Cables.List();
        _ft_device_list_info_node* nodes = (_ft_device_list_info_node*)Marshal.AllocHGlobal(sizeof(_ft_device_list_info_node) * (list.Count + 1));
        for (Int32 i = 0; i < list.Count; i++)
        {
            _ft_device_list_info_node* n = nodes + i;
            *n = default;
            n->Flags = (list[i].Opened ? 1u : 0u) | 2u;
            n->Type = (UInt32)ATM_Lib.ATM.E_FT_DEVICE.D_ATM_SPI;
            n->ID = Cables.IdFT2232;
            n->LocId = (UInt32)i + 1;
            n->ftHandle = (void*)list[i].Handle;
            Copy(list[i].SN, n->SerialNumber, 16);
            Copy(list[i].Name, n->Description, 64);
        }
        *_count = (UInt32)list.Count;
        return nodes;
    }

    private static void Copy(String _s, SByte* _dst, Int32 _size)
    {
        Byte[] b = Encoding.ASCII.GetBytes(_s);
        Int32 len = Math.Min(b.Length, _size - 1);
        Marshal.Copy(b, 0, (IntPtr)_dst, len);
        _dst[len] = 0;
    }

    internal static void FreeMemory(SByte* _p) => Marshal.FreeHGlobal((IntPtr)_p);

    internal static FTDI.CATM.SpiHandle* SpiOpen(String _CableSN) => (FTDI.CATM.SpiHandle*)Cables.Open(_CableSN, ATM_Lib.ATM._ATMChannelSPI, null);

    internal static FTDI.CATM.Rs485Handle* Rs485Open(String _CableSN) => (FTDI.CATM.Rs485Handle*)Cables.Open(_CableSN, ATM_Lib.ATM._ATMChannel485, null);

    internal static void BaseRelease(FTDI.CBase* _h) => Cables.Release(_h);

    internal static Boolean BaseIsOpened(FTDI.CBase* _h) => Cables.Of(_h)?.Opened ?? false;

    internal static UInt32 BaseGetBitRate(FTDI.CBase* _h) => Cables.Of(_h)?.BitRate ?? 0;

    // The simulated channel buffers nothing, so there is nothing left to clear.
    internal static Boolean BasePurge(FTDI.CBase* _h, Boolean _bIn, Boolean _bOut) => BaseIsOpened(_h);

    private static Channel Spi(FTDI.CSPI* _h) => Cables.Of(_h);

    private static Boolean Pins(FTDI.CSPI* _h, Boolean _bSPI, Byte _val, Byte _mask) => Spi(_h)?.SetPins(_bSPI, _val, _mask) ?? false;

    private static Boolean SetMode(FTDI.CSPI* _h, FTDI.EMode _mode)
    {
        Channel ch = Spi(_h);
        if (ch == null || !ch.Opened || _mode == FTDI.EMode.eM_none || _mode >= FTDI.EMode.eM_LAST)
        {
            return false;
        }
        ch.Mode = _mode;
        return true;
    }

    internal static Boolean SpiInit(FTDI.CSPI* _h, FTDI.EMode _mode) => SetMode(_h, _mode);

    internal static Boolean SpiSetParams(FTDI.CSPI* _h, UInt16 _ClockDiv, FTDI.EMode _mode)
    {
        if (!SetMode(_h, _mode))
        {
            return false;
        }
        Spi(_h).BitRate = SpiBaseClock / (1u + _ClockDiv);
        return true;
    }

    internal static UInt32 SpiGetChunkLen(FTDI.CSPI* _h) => SpiChunkLen;

    internal static UInt32 SpiGetMicroPause(FTDI.CSPI* _h) => Spi(_h)?.MicroPause ?? 0;

    internal static void SpiSetMicroPause(FTDI.CSPI* _h, UInt32 _MicroPause)
    {
        Channel ch = Spi(_h);
        if (ch != null)
        {
            ch.MicroPause = _MicroPause;
        }
    }

    internal static Boolean SpiAddSendByteCommand(FTDI.CSPI* _h, Byte _data) => BaseIsOpened((FTDI.CBase*)_h);

    // _cnt repeats the same pin state, which leaves the pins as one write does.
    internal static Boolean SpiSetPins(FTDI.CSPI* _h, Boolean _bSPI, Byte _val, Byte _mask, UInt32 _cnt) => Pins(_h, _bSPI, _val, _mask);

    internal static Boolean SpiBlinkLEDs(FTDI.CSPI* _h, UInt32 _uTimeout, UInt32 _uCmd) => BaseIsOpened((FTDI.CBase*)_h);

    internal static Boolean SpiSlaveSelect(FTDI.CSPI* _h, Byte _mask)
    {
        Channel ch = Spi(_h);
        if (ch == null)
        {
            return false;
        }
        ch.SlaveSelect = _mask;
        return true;
    }

    internal static Boolean SpiConnect(FTDI.CSPI* _h, Boolean _b) => Pins(_h, false, _b ? (Byte)0x08 : (Byte)0, 0x08);

    internal static Boolean SpiSetLedA(FTDI.CSPI* _h, Boolean _b) => Pins(_h, false, _b ? (Byte)0x01 : (Byte)0, 0x01);

    internal static Boolean SpiSetLedB(FTDI.CSPI* _h, Boolean _b) => Pins(_h, false, _b ? (Byte)0x02 : (Byte)0, 0x02);

    internal static Boolean SpiSetLedAB(FTDI.CSPI* _h, Boolean _A, Boolean _B) => Pins(_h, false, (Byte)((_A ? 1 : 0) | (_B ? 2 : 0)), 0x03);

    internal static Boolean SpiSetRspg(FTDI.CSPI* _h, Boolean _b) => Pins(_h, false, _b ? (Byte)0x04 : (Byte)0, 0x04);

    internal static Boolean SpiSetClk(FTDI.CSPI* _h, Boolean _b) => Pins(_h, true, _b ? (Byte)0x01 : (Byte)0, 0x01);

    internal static Boolean SpiSetMosi(FTDI.CSPI* _h, Boolean _b) => Pins(_h, true, _b ? (Byte)0x02 : (Byte)0, 0x02);

    /// <summary>
    /// Reads _len bytes of the SPI device into _buf; it needs the channel in SPILIB mode. The
    /// simulated device answers every attempt alike, so one read stands for the _n attempts.
    /// </summary>
    internal static Boolean SpiDoPacket(FTDI.CSPI* _h, Byte _DevIdx, Byte _Cmd, UInt16 _Adr, Byte* _buf, UInt32 _len, UInt32 _n)
    {
        Channel ch = Spi(_h);
        return ch != null && ch.Opened && ch.Mode == FTDI.EMode.eM_SPILIB && SpiDevices.Read(_DevIdx, _Cmd, _Adr, _buf, _len);
    }
}
