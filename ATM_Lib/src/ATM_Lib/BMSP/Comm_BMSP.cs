/*
 * Wraps a native BMSP communication object for managed code. The constructor allocates a 400-byte
 * native block and builds the wrapper in it, passing this instance along, and most members then
 * forward to Module1 functions with the stored pointer. Each session is created natively, which
 * returns an index, and is mirrored in a managed list so the packet hooks can find it by that
 * index and copy its bound objects to and from native buffers. Callbacks enter through the
 * internal Call_BMSP_ methods, which dispatch to virtual hooks that raise the public events;
 * Dispose frees the native block once.
 */
namespace ATM_Lib.BMSP;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using ATM_Lib.VarComDef;

using BriviNo.MAP.MAP_Module;

public partial class Comm_BMSP : IEnumerable<Session_BMSP>, IDisposable
{
	/// <summary>
	/// Multicast backing field for ProcessPacket; null while no handler is attached.
	/// </summary>
	private EventHandlerProcessPacket? _ProcessPacket;

	private EventHandlerProcessConnect? _ProcessConnect;

	private EventHandlerProcessState? _ProcessState;

	private EventHandlerProcessInit? _ProcessInit;

	public readonly IModuleContext ModuleContext;

	/// <summary>
	/// Native wrapper block, or null before a successful construction and after release; several
	/// members check it before use.
	/// </summary>
	private unsafe BMSP_Wrapper* m_bmsp;

	/// <summary>
	/// Managed mirror of the native sessions, in the order they were added; lookups by native index
	/// treat that index as a list position.
	/// </summary>
	private List<Session_BMSP> Sessions;

	public virtual IEnumerator<Session_BMSP> GetEnumerator()
	{
		return Sessions.GetEnumerator();
	}

	public virtual IEnumerator IEnumerableGetEnumerator()
	{
		return GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.IEnumerableGetEnumerator();
	}

	/// <summary>
	/// Custom accessors combine and remove delegates on the backing field, so a handler attached
	/// twice is called twice and must be removed twice.
	/// </summary>
	public event EventHandlerProcessPacket ProcessPacket
	{
		add
		{
			_ProcessPacket = (EventHandlerProcessPacket)Delegate.Combine(_ProcessPacket, value);
		}
		remove
		{
			_ProcessPacket = (EventHandlerProcessPacket)Delegate.Remove(_ProcessPacket, value);
		}
	}

	protected void raise_ProcessPacket()
	{
		// Copying to a local first means a handler removed concurrently cannot null the field
		// between the check and the call.
		EventHandlerProcessPacket? processPacket = _ProcessPacket;
		if (processPacket != null)
		{
			processPacket();
		}
	}

	public event EventHandlerProcessConnect ProcessConnect
	{
		add
		{
			_ProcessConnect = (EventHandlerProcessConnect)Delegate.Combine(_ProcessConnect, value);
		}
		remove
		{
			_ProcessConnect = (EventHandlerProcessConnect)Delegate.Remove(_ProcessConnect, value);
		}
	}

	protected void raise_ProcessConnect(int _nPort, string _sn)
	{
		EventHandlerProcessConnect? processConnect = _ProcessConnect;
		if (processConnect != null)
		{
			processConnect(_nPort, _sn);
		}
	}

	public event EventHandlerProcessState ProcessState
	{
		add
		{
			_ProcessState = (EventHandlerProcessState)Delegate.Combine(_ProcessState, value);
		}
		remove
		{
			_ProcessState = (EventHandlerProcessState)Delegate.Remove(_ProcessState, value);
		}
	}

	protected void raise_ProcessState(EState _state)
	{
		EventHandlerProcessState? processState = _ProcessState;
		if (processState != null)
		{
			processState(_state);
		}
	}

	public event EventHandlerProcessInit ProcessInit
	{
		add
		{
			_ProcessInit = (EventHandlerProcessInit)Delegate.Combine(_ProcessInit, value);
		}
		remove
		{
			_ProcessInit = (EventHandlerProcessInit)Delegate.Remove(_ProcessInit, value);
		}
	}

	protected void raise_ProcessInit([MarshalAs(UnmanagedType.U1)] bool _bMaster, [MarshalAs(UnmanagedType.U1)] bool _bRetval)
	{
		EventHandlerProcessInit? processInit = _ProcessInit;
		if (processInit != null)
		{
			processInit(_bMaster, _bRetval);
		}
	}

	/// <summary>
	/// Chains to the main constructor; if storing the filter fails, the finally block disposes so
	/// the native block does not outlive the failed construction.
	/// </summary>
	public Comm_BMSP(string[] _DeviceFilterName, IModuleContext _ModuleContext)
		: this(_ModuleContext)
	{
		bool done = false;
		try
		{
			DeviceFilterName = _DeviceFilterName;
			done = true;
		}
		finally
		{
			if (!done)
			{
				Dispose();
			}
		}
	}

	public unsafe Comm_BMSP(IModuleContext _ModuleContext)
	{
		ModuleContext = _ModuleContext;
		Sessions = new List<Session_BMSP>();
		// The same size, 400 bytes, is passed to delete in every release path, so the two must be
		// kept equal.
		BMSP_Wrapper* block = (BMSP_Wrapper*)Module1.@new(400u);
		bool done = false;
		BMSP_Wrapper* wrapper;
		try
		{
			if (block != null)
			{
				// The wrapper receives this instance, so it must only be constructed once the
				// session list exists.
				wrapper = Module1.ConstructWrapper(block, this);
			}
			else
			{
				// If allocation gives null, m_bmsp stays null; State then reports NoComm, IsOpened
				// false and Close false.
				wrapper = null;
			}
			done = true;
		}
		finally
		{
			if (!done)
			{
				// Runs only when ConstructWrapper throws, so a half-built block is freed before
				// the exception leaves the constructor.
				Module1.delete(block, 400u);
			}
		}
		this.m_bmsp = wrapper;
		// Keeps this object reachable until construction has finished with the native pointer; the
		// members below end the same way after their native calls.
		GC.KeepAlive(this);
	}

	private void Destroy()
	{
		ReleaseNative();
	}

	/// <summary>
	/// Stops the bus and frees the native object; later calls find m_bmsp null.
	/// </summary>
	private unsafe void ReleaseNative()
	{
		BMSP_Wrapper* wrapper = m_bmsp;
		if (wrapper != null)
		{
			// Clearing the field before deleting makes a second release, or a later Call_BMSP_
			// callback, see null instead of freed memory.
			m_bmsp = null;
			Module1.delete(wrapper, 400u);
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Description prefixes of the cables the bus may open (null: any).
	/// </summary>
	public string[] DeviceFilterName { get; set; }

	/// <summary>
	/// Serial number (without channel letter) of the cable the bus opens; the bus moves to another
	/// cable when this changes. Null or empty: the first free cable.
	/// </summary>
	public string DeviceFilterSN { get; set; }

	public unsafe void SetDefault_Session_ErrorHandling(uint _inc, uint _dec, uint _max, uint _act)
	{
		// The session array is reached at byte offset 232 inside the native block, the same offset
		// every session member below uses.
		Module1.SetDefaultErrorHandling((global::BMSP._SessionArray*)((byte*)m_bmsp + 232), _inc, _dec, _max, _act);
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool InitSlave(uint _nodeID, uint _nPort, uint _nBaud)
	{
		// Node ID is truncated to a byte, so 300 becomes 44.
		bool ok = Module1.InitSlave((global::BMSP._Comm*)m_bmsp, (byte)_nodeID, _nPort, _nBaud);
		// ProcessInit is raised synchronously with false for slave and the init result, before the
		// method returns that same result.
		EventHandlerProcessInit? processInit = _ProcessInit;
		if (processInit != null)
		{
			processInit(false, ok);
		}
		GC.KeepAlive(this);
		return ok;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool InitMaster(uint _nodeID, uint _syncP, uint _version, uint _nPort, uint _nBaud)
	{
		// Node ID and version are truncated to bytes; ProcessInit then gets true for master.
		bool ok = Module1.InitMaster((global::BMSP._Comm*)m_bmsp, (byte)_nodeID, _syncP, (byte)_version, _nPort, _nBaud);
		EventHandlerProcessInit? processInit = _ProcessInit;
		if (processInit != null)
		{
			processInit(true, ok);
		}
		GC.KeepAlive(this);
		return ok;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool Close()
	{
		int result;
		// Returns false without a native call once the object has been released.
		if (m_bmsp != null && Module1.Close((global::BMSP._Comm*)m_bmsp))
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		GC.KeepAlive(this);
		return result != 0;
	}

	public unsafe void LogEnd()
	{
		Module1.LogEnd((global::BMSP._Comm*)m_bmsp);
		GC.KeepAlive(this);
	}

	public unsafe void ResetAllServed()
	{
		if (m_bmsp != null)
		{
			// Does nothing after release.
			Module1.ResetAllServed((global::BMSP._SessionArray*)((byte*)m_bmsp + 232));
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Wraps a native index with the shared pointer and appends it, so the list position matches
	/// the index only while every session is added through these overloads in creation order.
	/// </summary>
	private unsafe Session_BMSP AddSession(uint _idx, object _InData, object _OutData)
	{
		Session_BMSP session = new Session_BMSP(m_bmsp, _idx, _InData, _OutData);
		Sessions.Add(session);
		return session;
	}

	public Session_BMSP AddSession(SessionDef _SessionDef, [MarshalAs(UnmanagedType.U1)] bool _Reply, object _InData, object _OutData)
	{
		// DataLengthMax is cast to int and used as the maximum incoming length.
		return AddSession(_SessionDef.PacketType, _SessionDef.Port, _SessionDef.AddrSrc, _SessionDef.AddrDst, (int)_SessionDef.DataLengthMax, _Reply, _InData, _OutData);
	}

	public unsafe Session_BMSP AddSession(EPacketType _PacketType, byte _Port, byte _NodeIdSrc, byte _NodeIdDst, int _MaxLenIn, [MarshalAs(UnmanagedType.U1)] bool _Reply, object _InData, object _OutData)
	{
		uint idx;
		// Packet types that need a port go through the UDP path; a zero port throws before any
		// native session is created.
		if (Module1.NeedsPort((global::BMSP.EPacketType)_PacketType))
		{
			if (_Port == 0)
			{
				throw new ArgumentException("_Port == 0");
			}
			idx = Module1.AddSessionUDP((global::BMSP._SessionArray*)((byte*)m_bmsp + 232), (global::BMSP.EPacketType)_PacketType, _NodeIdSrc, _NodeIdDst, _MaxLenIn, _Reply, _Port);
		}
		else
		{
			idx = Module1.AddSession((global::BMSP._SessionArray*)((byte*)m_bmsp + 232), (global::BMSP.EPacketType)_PacketType, _NodeIdSrc, _NodeIdDst, _MaxLenIn, _Reply);
		}
		GC.KeepAlive(this);
		return AddSession(idx, _InData, _OutData);
	}

	public unsafe Session_BMSP AddSession(EPacketType type, byte src, byte dst, int maxLenIn, [MarshalAs(UnmanagedType.U1)] bool bReply)
	{
		uint idx = Module1.AddSession((global::BMSP._SessionArray*)((byte*)m_bmsp + 232), (global::BMSP.EPacketType)type, src, dst, maxLenIn, bReply);
		GC.KeepAlive(this);
		// Sessions from these overloads carry no bound objects, so the pre-send and post-receive
		// hooks skip marshalling for them.
		return AddSession(idx, null, null);
	}

	public unsafe Session_BMSP AddSessionUDP(EPacketType type, byte src, byte dst, int maxLenIn, [MarshalAs(UnmanagedType.U1)] bool bReply, byte port)
	{
		uint idx = Module1.AddSessionUDP((global::BMSP._SessionArray*)((byte*)m_bmsp + 232), (global::BMSP.EPacketType)type, src, dst, maxLenIn, bReply, port);
		GC.KeepAlive(this);
		return AddSession(idx, null, null);
	}

	public unsafe Session_BMSP AddSessionUDP(EPacketType type, byte src, byte dst, int maxLenIn, [MarshalAs(UnmanagedType.U1)] bool bReply, byte port, byte dstReply)
	{
		uint idx = Module1.AddSessionUDP((global::BMSP._SessionArray*)((byte*)m_bmsp + 232), (global::BMSP.EPacketType)type, src, dst, maxLenIn, bReply, port, dstReply);
		GC.KeepAlive(this);
		return AddSession(idx, null, null);
	}

	/// <summary>
	/// Indexes the managed list; an index past its end, or one that turns negative when cast to
	/// int, throws ArgumentOutOfRangeException.
	/// </summary>
	public Session_BMSP this[uint _idx] => Sessions[(int)_idx];

	public unsafe uint BaudRate
	{
		get
		{
			uint result = Module1.GetBaudRate((global::BMSP._Comm*)m_bmsp);
			GC.KeepAlive(this);
			return result;
		}
		set
		{
			Module1.SetBaudRate((global::BMSP._Comm*)m_bmsp, value);
			GC.KeepAlive(this);
		}
	}

	public unsafe uint MasterRunTime
	{
		get
		{
			uint result = Module1.GetMasterRunTime((global::BMSP._Comm*)m_bmsp);
			GC.KeepAlive(this);
			return result;
		}
		set
		{
			Module1.SetMasterRunTime((global::BMSP._Comm*)m_bmsp, value);
			GC.KeepAlive(this);
		}
	}

	public unsafe bool Paused
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.GetPaused((global::BMSP._Comm*)m_bmsp);
			GC.KeepAlive(this);
			return result;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			Module1.SetPaused((global::BMSP._Comm*)m_bmsp, value);
			GC.KeepAlive(this);
		}
	}

	public unsafe bool ProcessConnectEnabled
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.GetProcessConnectEnabled((global::BMSP._Comm*)m_bmsp);
			GC.KeepAlive(this);
			return result;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			Module1.SetProcessConnectEnabled((global::BMSP._Comm*)m_bmsp, value);
			GC.KeepAlive(this);
		}
	}

	public unsafe uint ProcessPacketTimeout
	{
		get
		{
			uint result = Module1.GetProcessPacketTimeout((global::BMSP._Comm*)m_bmsp);
			GC.KeepAlive(this);
			return result;
		}
		set
		{
			Module1.SetProcessPacketTimeout((global::BMSP._Comm*)m_bmsp, value);
			GC.KeepAlive(this);
		}
	}

	public unsafe bool ProcessStateEnabled
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.GetProcessStateEnabled((global::BMSP._Comm*)m_bmsp);
			GC.KeepAlive(this);
			return result;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			Module1.SetProcessStateEnabled((global::BMSP._Comm*)m_bmsp, value);
			GC.KeepAlive(this);
		}
	}

	public unsafe uint Count
	{
		get
		{
			// Counts sessions in the native array, not in the managed list.
			uint result = Module1.GetCount((global::BMSP._SessionArray*)((byte*)m_bmsp + 232));
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe bool Master
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.GetMaster((global::BMSP._Comm*)m_bmsp);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe bool Initializing
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result = Module1.GetInitializing((global::BMSP._Comm*)m_bmsp);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe byte MasterID
	{
		get
		{
			// The native ID is narrowed to a byte.
			byte result = (byte)Module1.GetMasterID((global::BMSP._Comm*)m_bmsp);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe byte MyID
	{
		get
		{
			byte result = (byte)Module1.GetMyID((global::BMSP._Comm*)m_bmsp);
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe EState State
	{
		get
		{
			global::BMSP._Comm* comm = (global::BMSP._Comm*)m_bmsp;
			EState result;
			// A released or never-built object reports NoComm instead of calling native code.
			if (comm == null)
			{
				result = EState.NoComm;
			}
			else
			{
				result = (EState)Module1.GetState(comm);
			}
			GC.KeepAlive(this);
			return result;
		}
	}

	public unsafe bool IsOpened
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool result;
			if (m_bmsp == null)
			{
				result = false;
			}
			else
			{
				result = Module1.IsOpened((global::BMSP._Comm*)m_bmsp);
			}
			GC.KeepAlive(this);
			return result;
		}
	}

	/// <summary>
	/// Virtual hook reached from Call_BMSP_ProcessPacket; an override that does not call the base
	/// stops the event from being raised.
	/// </summary>
	protected virtual void BMSP_ProcessPacket()
	{
		EventHandlerProcessPacket? processPacket = _ProcessPacket;
		if (processPacket != null)
		{
			processPacket();
		}
	}

	protected virtual void BMSP_ProcessConnect(int _nPort, string _sn)
	{
		EventHandlerProcessConnect? processConnect = _ProcessConnect;
		if (processConnect != null)
		{
			processConnect(_nPort, _sn);
		}
	}

	protected virtual void BMSP_ProcessState(EState _state)
	{
		EventHandlerProcessState? processState = _ProcessState;
		if (processState != null)
		{
			processState(_state);
		}
	}

	protected virtual void BMSP_PacketPreSent(uint _idx)
	{
		// Before a packet is sent, the session's outgoing object, if any, is marshalled into its
		// native buffer.
		Session_BMSP session = Sessions[(int)_idx];
		if (session.ObjectDataOut != null)
		{
			session.setDataMarshalled(session.ObjectDataOut);
		}
	}

	protected virtual void BMSP_PacketPostReceive(uint _idx)
	{
		// After a packet arrives, the session's native data is marshalled into its incoming
		// object, if one was bound.
		Session_BMSP session = Sessions[(int)_idx];
		if (session.ObjectDataIn != null)
		{
			session.getDataMarshalled(session.ObjectDataIn);
		}
	}

	/// <summary>
	/// Entry point for the packet callback; throws ObjectDisposedException once the native object
	/// has been released.
	/// </summary>
	internal unsafe void Call_BMSP_ProcessPacket()
	{
		if (m_bmsp == null)
		{
			throw new ObjectDisposedException("m_bmsp");
		}
		this.BMSP_ProcessPacket();
	}

	internal unsafe void Call_BMSP_ProcessConnect(int _nPort, sbyte* _sn)
	{
		if (m_bmsp == null)
		{
			throw new ObjectDisposedException("m_bmsp");
		}
		// The serial number arrives as a null-terminated byte string and is converted to a managed
		// string before the hook runs.
		this.BMSP_ProcessConnect(_nPort, new string(_sn));
	}

	internal unsafe void Call_BMSP_ProcessState(global::BMSP.EState _state)
	{
		if (m_bmsp == null)
		{
			throw new ObjectDisposedException("m_bmsp");
		}
		this.BMSP_ProcessState((EState)_state);
	}

	internal unsafe void Call_BMSP_PacketPreSent(uint _idx)
	{
		if (m_bmsp == null)
		{
			throw new ObjectDisposedException("m_bmsp");
		}
		this.BMSP_PacketPreSent(_idx);
	}

	internal unsafe void Call_BMSP_PacketPostReceive(uint _idx)
	{
		if (m_bmsp == null)
		{
			throw new ObjectDisposedException("m_bmsp");
		}
		this.BMSP_PacketPostReceive(_idx);
	}

	/// <summary>
	/// The disposing flag is ignored, so both paths only release the native object; repeated calls
	/// are harmless because the pointer is cleared first.
	/// </summary>
	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		ReleaseNative();
	}

	public void Dispose()
	{
		Dispose(true);
		// No finalizer is declared here, but suppressing one keeps a derived finalizer from
		// running after an explicit Dispose.
		GC.SuppressFinalize(this);
	}

	public delegate void EventHandlerProcessConnect(int _Port, string _SN);

	/// <summary>
	/// First flag is true for InitMaster and false for InitSlave; the second is that call's result.
	/// </summary>
	public delegate void EventHandlerProcessInit([MarshalAs(UnmanagedType.U1)] bool _Master, [MarshalAs(UnmanagedType.U1)] bool _Retval);

	public delegate void EventHandlerProcessPacket();

	public delegate void EventHandlerProcessState(EState _State);
}
