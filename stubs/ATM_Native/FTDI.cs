// STAND-IN: replaces the FTDI driver and the ATM cables, which can't be had here. The cables are
// listed from the setting ATM_CABLES (comma-separated serial numbers); each has channel A (SPI)
// and B (RS485), listed as SN + letter with the description ATM_CABLE_NAME + letter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>
/// One device of the driver's list (Flags bit 0: opened, bit 1: high speed).
/// </summary>
public unsafe struct _ft_device_list_info_node
{
    public UInt32 Flags;
    public UInt32 Type;
    public UInt32 ID;
    public UInt32 LocId;
    public fixed SByte SerialNumber[16];
    public fixed SByte Description[64];
    public void* ftHandle;
}

namespace FTDI
{
    // Every handle is a native block that holds a GCHandle of the channel it opened.
    public struct CBase { internal IntPtr Channel; }
    public struct CSPI { internal IntPtr Channel; }
    public struct CATM
    {
        public struct Rs485Handle { internal IntPtr Channel; }
        public struct SpiHandle { internal IntPtr Channel; }
    }

    public enum EMode : uint
    {
        eM_none,
        eM_SPILIB,
        Pap,
        eM_SlowPAP,
        eM_TransWin,
        eM_LAST
    }
}

namespace ATM_Native
{
    /// <summary>
    /// One channel of a simulated cable, with the state the driver keeps for it.
    /// </summary>
    internal class Channel
    {
        public readonly String SN, Name;
        public IntPtr Handle;
        public UInt32 BitRate = 9600;
        public FTDI.EMode Mode;
        public UInt32 MicroPause;
        // Low byte: the SPI port pins; high byte: the other port (LEDs, RSPG, connect).
        public UInt16 Pins;
        public Byte SlaveSelect;

        public Channel(String _SN, String _Name)
        {
            SN = _SN;
            Name = _Name;
        }

        public Boolean Opened => Handle != IntPtr.Zero;

        public Boolean SetPins(Boolean _bSPI, Byte _val, Byte _mask)
        {
            Int32 shift = _bSPI ? 0 : 8;
            Pins = (UInt16)((Pins & ~(_mask << shift)) | ((_val & _mask) << shift));
            return Opened;
        }
    }

    internal static unsafe class Cables
    {
        public const UInt32 IdFT2232 = 0x04036010;
        private static readonly Dictionary<String, Channel> Channels = new Dictionary<String, Channel>();

        /// <summary>
        /// The channels of the cables of the setting, A before B, in the setting's order.
        /// </summary>
        public static List<Channel> List()
        {
            String name = Environment.GetEnvironmentVariable("ATM_CABLE_NAME") ?? "ATM for VZT ";
            String[] sns = (Environment.GetEnvironmentVariable("ATM_CABLES") ?? "").Split(',').Select(_s => _s.Trim()).Where(_s => _s.Length > 0).ToArray();
            lock (Channels)
            {
                return sns.SelectMany(_sn => "AB".Select(_c => Get(_sn + _c, name + _c))).ToList();
            }
        }

        private static Channel Get(String _SN, String _Name)
        {
            if (!Channels.TryGetValue(_Name + "/" + _SN, out Channel ch))
            {
                Channels[_Name + "/" + _SN] = ch = new Channel(_SN, _Name);
            }
            return ch;
        }

        /// <summary>
        /// Opens the first free channel whose SN starts with _SN, whose last letter is _channel and
        /// whose description starts with one of _names (null: any); null when there is none.
        /// </summary>
        public static void* Open(String _SN, Char _channel, String[] _names)
        {
            lock (Channels)
            {
                Channel ch = List().FirstOrDefault(_c => !_c.Opened && _c.SN.StartsWith(_SN ?? "") && _c.SN.Last() == _channel
                    && (_names == null || _names.Any(_n => _c.Name.StartsWith(_n))));
                if (ch == null)
                {
                    return null;
                }
                ch.Handle = Marshal.AllocHGlobal(IntPtr.Size);
                *(IntPtr*)ch.Handle = GCHandle.ToIntPtr(GCHandle.Alloc(ch));
                return (void*)ch.Handle;
            }
        }

        public static Channel Of(void* _handle) => _handle == null ? null : (Channel)GCHandle.FromIntPtr(*(IntPtr*)_handle).Target;

        public static void Release(void* _handle)
        {
            Channel ch = Of(_handle);
            if (ch == null)
            {
                return;
            }
            lock (Channels)
            {
                GCHandle.FromIntPtr(*(IntPtr*)_handle).Free();
                Marshal.FreeHGlobal(ch.Handle);
                ch.Handle = IntPtr.Zero;
            }
        }
    }
}
