// STAND-IN: replaces the native BMSP half of ATM_Lib (BMSP_Wrapper, Module1), which can't be had
// here. Comm_BMSP's 400-byte block and its session array at offset 232 hold a GCHandle of a Comm
// below; its thread runs the bus cycle over the simulated cable and units (Units.cs) and calls
// back Comm_BMSP's Call_BMSP_* methods.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using ATM_Lib.BMSP;
using ATM_Native;

namespace BMSP
{
    internal struct _Comm { internal IntPtr Comm; }
    internal struct _SessionArray { internal IntPtr Comm; }

    internal enum EPacketType
    {
        REQ,
        Short
    }

    internal enum EState
    {
        NoComm,
        Identified,
        Processing,
        Dead,
        Reset
    }
}

internal struct BMSP_Wrapper { internal IntPtr Comm; }

internal static unsafe class Module1
{
    private const Int32 SessionArrayOffset = 232;

    private static Comm Of(void* _p) => (Comm)GCHandle.FromIntPtr(*(IntPtr*)_p).Target;

    internal static void* @new(UInt32 _size)
    {
        Byte* p = (Byte*)Marshal.AllocHGlobal((Int32)_size);
        for (UInt32 i = 0; i < _size; i++)
        {
            p[i] = 0;
        }
        return p;
    }

    internal static void delete(void* _p, UInt32 _size)
    {
        IntPtr h = *(IntPtr*)_p;
        if (h != IntPtr.Zero)
        {
            ((Comm)GCHandle.FromIntPtr(h).Target).Close();
            GCHandle.FromIntPtr(h).Free();
        }
        Marshal.FreeHGlobal((IntPtr)_p);
    }

    internal static BMSP_Wrapper* ConstructWrapper(BMSP_Wrapper* _p, Comm_BMSP _owner)
    {
        IntPtr h = GCHandle.ToIntPtr(GCHandle.Alloc(new Comm(_owner)));
        _p->Comm = h;
        ((BMSP._SessionArray*)((Byte*)_p + SessionArrayOffset))->Comm = h;
        return _p;
    }

    internal static Session SessionAt(BMSP._SessionArray* _a, UInt32 _idx) => Of(_a).At(_idx);

    internal static void SetDefaultErrorHandling(BMSP._SessionArray* _a, UInt32 _inc, UInt32 _dec, UInt32 _max, UInt32 _act) => Of(_a).DefaultErrorHandling = new[] { _inc, _dec, _max, _act };

    internal static Boolean InitSlave(BMSP._Comm* _c, Byte _node, UInt32 _port, UInt32 _baud) => Of(_c).Init(false, _node, _port, _baud);

    // The sync period and protocol version only matter on a real line.
    internal static Boolean InitMaster(BMSP._Comm* _c, Byte _node, UInt32 _syncP, Byte _version, UInt32 _port, UInt32 _baud) => Of(_c).Init(true, _node, _port, _baud);

    internal static Boolean Close(BMSP._Comm* _c) => Of(_c).Close();

    // The stand-in keeps no packet log, so there is none to end.
    internal static void LogEnd(BMSP._Comm* _c) { }

    internal static void ResetAllServed(BMSP._SessionArray* _a) => Of(_a).ForEach(_s => _s.Served = false);

    internal static Boolean NeedsPort(BMSP.EPacketType _type) => _type == BMSP.EPacketType.Short;

    internal static UInt32 AddSessionUDP(BMSP._SessionArray* _a, BMSP.EPacketType _type, Byte _src, Byte _dst, Int32 _maxLenIn, Boolean _reply, Byte _port) => Of(_a).Add(_type, _src, _dst, _maxLenIn, _reply, _port);

    // Replies to _dstReply are not simulated: units answer the session's sender.
    internal static UInt32 AddSessionUDP(BMSP._SessionArray* _a, BMSP.EPacketType _type, Byte _src, Byte _dst, Int32 _maxLenIn, Boolean _reply, Byte _port, Byte _dstReply) => Of(_a).Add(_type, _src, _dst, _maxLenIn, _reply, _port);

    internal static UInt32 AddSession(BMSP._SessionArray* _a, BMSP.EPacketType _type, Byte _src, Byte _dst, Int32 _maxLenIn, Boolean _reply) => Of(_a).Add(_type, _src, _dst, _maxLenIn, _reply, 0);

    internal static UInt32 GetBaudRate(BMSP._Comm* _c) => Of(_c).BaudRate;
    internal static void SetBaudRate(BMSP._Comm* _c, UInt32 _v) => Of(_c).BaudRate = _v;
    internal static UInt32 GetMasterRunTime(BMSP._Comm* _c) => Of(_c).MasterRunTime;
    internal static void SetMasterRunTime(BMSP._Comm* _c, UInt32 _v) => Of(_c).MasterRunTime = _v;
    internal static Boolean GetPaused(BMSP._Comm* _c) => Of(_c).Paused;
    internal static void SetPaused(BMSP._Comm* _c, Boolean _v) => Of(_c).Paused = _v;
    internal static Boolean GetProcessConnectEnabled(BMSP._Comm* _c) => Of(_c).ProcessConnectEnabled;
    internal static void SetProcessConnectEnabled(BMSP._Comm* _c, Boolean _v) => Of(_c).ProcessConnectEnabled = _v;
    internal static UInt32 GetProcessPacketTimeout(BMSP._Comm* _c) => Of(_c).ProcessPacketTimeout;
    internal static void SetProcessPacketTimeout(BMSP._Comm* _c, UInt32 _v) => Of(_c).ProcessPacketTimeout = _v;
    internal static Boolean GetProcessStateEnabled(BMSP._Comm* _c) => Of(_c).ProcessStateEnabled;
    internal static void SetProcessStateEnabled(BMSP._Comm* _c, Boolean _v) => Of(_c).ProcessStateEnabled = _v;
    internal static UInt32 GetCount(BMSP._SessionArray* _a) => Of(_a).Count;
    internal static Boolean GetMaster(BMSP._Comm* _c) => Of(_c).Master;
    internal static Boolean GetInitializing(BMSP._Comm* _c) => Of(_c).Initializing;
    internal static UInt32 GetMasterID(BMSP._Comm* _c) => Of(_c).MasterID;
    internal static UInt32 GetMyID(BMSP._Comm* _c) => Of(_c).MyID;
    internal static BMSP.EState GetState(BMSP._Comm* _c) => Of(_c).State;
    internal static Boolean IsOpened(BMSP._Comm* _c) => Of(_c).Cable != IntPtr.Zero;
}

namespace ATM_Native
{
    /// <summary>
    /// One session: what it sends (Out, LenOut), what it received (In, LenIn) and its error counter.
    /// </summary>
    internal class Session
    {
        public BMSP.EPacketType Type;
        public Byte Port, Src, Dst;
        public Boolean Reply;
        public Int32 MaxLenIn, LenIn, LenOut;
        public volatile Boolean Enabled = true, Served, Error;
        public UInt32 Inc, Dec, Max, Act, Counter;
        public readonly Byte[] In = new Byte[256], Out = new Byte[256];

        /// <summary>
        /// The data to send, its length grown to at least _end.
        /// </summary>
        public Byte[] DataOut(UInt32 _end)
        {
            LenOut = Math.Max(LenOut, (Int32)Math.Min(_end, (UInt32)Out.Length));
            return Out;
        }

        public void SetErrorHandling(UInt32 _inc, UInt32 _dec, UInt32 _max, UInt32 _act)
        {
            lock (this)
            {
                Inc = _inc;
                Dec = _dec;
                Max = _max;
                Act = _act;
            }
        }

        public Byte[] Sent()
        {
            lock (this)
            {
                return Out.Take(LenOut).ToArray();
            }
        }

        public void Receive(Byte[] _data)
        {
            lock (this)
            {
                LenIn = Math.Min(Math.Min(_data.Length, MaxLenIn), In.Length);
                Array.Copy(_data, In, LenIn);
            }
        }

        /// <summary>
        /// Counts one exchange: a success is Served and takes Dec off the counter, a failure adds Inc
        /// up to Max; Error while the counter is at least Act.
        /// </summary>
        public void Count(Boolean _ok)
        {
            lock (this)
            {
                Counter = _ok ? (Counter > Dec ? Counter - Dec : 0) : Math.Min(Counter + Inc, Max);
                Error = Counter >= Act;
                Served |= _ok;
            }
        }
    }

    /// <summary>
    /// The native object behind one Comm_BMSP: its sessions, settings, cable and bus cycle.
    /// </summary>
    internal unsafe class Comm
    {
        private readonly Comm_BMSP Owner;
        private readonly List<Session> Sessions = new List<Session>();
        private volatile Thread Thread;
        private volatile Boolean Stopping;
        public UInt32[] DefaultErrorHandling = { 1, 1, 1, 1 };
        public volatile Boolean Master, Initializing, Paused, ProcessConnectEnabled = true, ProcessStateEnabled = true;
        public UInt32 BaudRate, Port, MasterRunTime = 50, ProcessPacketTimeout = 500;
        public volatile Byte MyID, MasterID;
        public volatile BMSP.EState State;
        public IntPtr Cable;

        public Comm(Comm_BMSP _owner)
        {
            Owner = _owner;
        }

        public UInt32 Count
        {
            get { lock (Sessions) { return (UInt32)Sessions.Count; } }
        }

        public Session At(UInt32 _idx)
        {
            lock (Sessions)
            {
                return Sessions[(Int32)_idx];
            }
        }

        public void ForEach(Action<Session> _a)
        {
            lock (Sessions)
            {
                Sessions.ForEach(_a);
            }
        }

        public UInt32 Add(BMSP.EPacketType _type, Byte _src, Byte _dst, Int32 _maxLenIn, Boolean _reply, Byte _port)
        {
            Session s = new Session { Type = _type, Src = _src, Dst = _dst, MaxLenIn = _maxLenIn, Reply = _reply, Port = _port };
            UInt32[] e = DefaultErrorHandling;
            s.SetErrorHandling(e[0], e[1], e[2], e[3]);
            lock (Sessions)
            {
                Sessions.Add(s);
                return (UInt32)Sessions.Count - 1;
            }
        }

        /// <summary>
        /// Opens the cable and starts the bus cycle; false when no cable could be opened (the cycle
        /// then keeps looking for it).
        /// </summary>
        public Boolean Init(Boolean _master, Byte _node, UInt32 _port, UInt32 _baud)
        {
            Close();
            Master = _master;
            MyID = _node;
            MasterID = _master ? _node : NodeID.Invalid;
            Port = _port;
            BaudRate = _baud;
            Initializing = true;
            Stopping = false;
            SetState(BMSP.EState.NoComm);
            Boolean opened = Connect();
            Thread = new Thread(Run) { IsBackground = true, Name = "BMSP" };
            Thread.Start();
            return opened;
        }

        /// <summary>
        /// Stops the cycle and frees the cable; true when the bus was running.
        /// </summary>
        public Boolean Close()
        {
            Thread t = Thread;
            Thread = null;
            Stopping = true;
            if (t == null)
            {
                return false;
            }
            // Bounded, so that a callback waiting on the closing thread cannot hang it.
            if (t != System.Threading.Thread.CurrentThread)
            {
                t.Join(1000);
            }
            Release();
            try
            {
                SetState(BMSP.EState.Reset);
            }
            catch (ObjectDisposedException)
            {
            }
            return true;
        }

        private void Release()
        {
            Cables.Release((void*)Cable);
            Cable = IntPtr.Zero;
        }

        private void SetState(BMSP.EState _state)
        {
            if (State != _state)
            {
                State = _state;
                if (ProcessStateEnabled)
                {
                    Owner.Call_BMSP_ProcessState(_state);
                }
            }
        }

        /// <summary>
        /// Keeps the RS485 channel of the cable that DeviceFilterSN names open, moving to another
        /// cable when it changes; raises ProcessConnect(port, SN with channel letter) on opening.
        /// </summary>
        private Boolean Connect()
        {
            String sn = Owner.DeviceFilterSN ?? "";
            if (Cable != IntPtr.Zero && Cables.Of((void*)Cable).SN.StartsWith(sn))
            {
                return true;
            }
            Release();
            Cable = Stopping ? IntPtr.Zero : (IntPtr)Cables.Open(sn, ATM_Lib.ATM._ATMChannel485, Owner.DeviceFilterName);
            if (Cable == IntPtr.Zero)
            {
                SetState(BMSP.EState.NoComm);
                return false;
            }
            Cables.Of((void*)Cable).BitRate = BaudRate;
            if (ProcessConnectEnabled)
            {
                IntPtr s = Marshal.StringToHGlobalAnsi(Cables.Of((void*)Cable).SN);
                try
                {
                    Owner.Call_BMSP_ProcessConnect((Int32)Port, (SByte*)s);
                }
                finally
                {
                    Marshal.FreeHGlobal(s);
                }
            }
            return true;
        }

        // False once Close or a new Init has replaced this cycle's thread.
        private Boolean Running => Thread == System.Threading.Thread.CurrentThread;

        private void Run()
        {
            Initializing = false;
            Stopwatch quiet = Stopwatch.StartNew();
            while (Running)
            {
                try
                {
                    if (Connect() && !Paused)
                    {
                        if (Master)
                        {
                            CycleMaster();
                        }
                        else
                        {
                            CycleSlave(quiet);
                        }
                    }
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (Exception e)
                {
                    Trace.WriteLine("BMSP cycle: " + e);
                }
                System.Threading.Thread.Sleep((Int32)Math.Max(1u, MasterRunTime));
            }
        }

        /// <summary>
        /// Our master sends each enabled session and takes the addressed unit's reply; broadcasts and
        /// sessions without reply go unanswered. Dead while every session that awaits a reply is in
        /// error, else Identified.
        /// </summary>
        private void CycleMaster()
        {
            Boolean awaited = false, dead = true;
            for (UInt32 i = 0; i < Count && Running; i++)
            {
                Session s = At(i);
                if (!s.Enabled)
                {
                    continue;
                }
                Owner.Call_BMSP_PacketPreSent(i);
                Boolean answerless = !s.Reply || s.Dst == NodeID.Broadcast;
                Byte[] reply = answerless ? null : Bus.Exchange(s.Dst, s.Sent());
                if (reply != null)
                {
                    s.Receive(reply);
                    Owner.Call_BMSP_PacketPostReceive(i);
                }
                s.Count(answerless || reply != null);
                awaited |= !answerless;
                dead &= answerless || s.Error;
                Owner.Call_BMSP_ProcessPacket();
            }
            if (Running)
            {
                SetState(awaited && dead ? BMSP.EState.Dead : BMSP.EState.Identified);
            }
        }

        /// <summary>
        /// The simulated master polls our node: Processing, and each enabled session from it to us
        /// gets its request and returns our reply. Without it, ProcessPacket still comes every
        /// ProcessPacketTimeout, and Processing turns Dead.
        /// </summary>
        private void CycleSlave(Stopwatch _quiet)
        {
            BusMaster m = Bus.Master;
            if (m.Present)
            {
                MasterID = BusMaster.NodeMaster;
                SetState(BMSP.EState.Processing);
                for (UInt32 i = 0; i < Count && Running; i++)
                {
                    Session s = At(i);
                    if (!s.Enabled || s.Src != MasterID || s.Dst != MyID)
                    {
                        continue;
                    }
                    s.Receive(m.Request());
                    Owner.Call_BMSP_PacketPostReceive(i);
                    Owner.Call_BMSP_PacketPreSent(i);
                    if (s.Reply)
                    {
                        m.Receive(s.Sent());
                    }
                    s.Count(true);
                }
            }
            else if (_quiet.ElapsedMilliseconds >= ProcessPacketTimeout)
            {
                if (State == BMSP.EState.Processing)
                {
                    SetState(BMSP.EState.Dead);
                }
            }
            else
            {
                return;
            }
            _quiet.Restart();
            Owner.Call_BMSP_ProcessPacket();
        }
    }
}
