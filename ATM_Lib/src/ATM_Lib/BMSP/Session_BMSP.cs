namespace ATM_Lib.BMSP;

using System;
using System.Runtime.InteropServices;

/// <summary>
/// One session of a Comm_BMSP. Bits are counted from the LSB of byte 0 (bit n is bit n % 8 of byte
/// n / 8); bytes and words are taken at a byte offset, words little-endian. get* read the data
/// received last, set* write the data to send.
/// </summary>
public class Session_BMSP
{
	private readonly ATM_Native.Session m_session;

	public object ObjectDataIn { get; }

	public object ObjectDataOut { get; }

	internal unsafe Session_BMSP(BMSP_Wrapper* _bmsp, uint _idx, object _InData, object _OutData)
	{
		m_session = Module1.SessionAt((global::BMSP._SessionArray*)((byte*)_bmsp + 232), _idx);
		ObjectDataIn = _InData;
		ObjectDataOut = _OutData;
		GC.KeepAlive(this);
	}

	/// <summary>
	/// The object must be a DataStruct; its bytes become the data to send.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool setDataMarshalled(object _obj)
	{
		bool ok = ((DataStruct)_obj).ArrayFromStruct(out byte[] buf);
		setData(buf);
		return ok;
	}

	/// <summary>
	/// The object must be a DataStruct; it is filled from the bytes received last.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool getDataMarshalled(object _obj)
	{
		byte[] buf;
		lock (m_session)
		{
			buf = new byte[m_session.LenIn];
			Array.Copy(m_session.In, buf, buf.Length);
		}
		return ((DataStruct)_obj).ArrayToStruct(buf);
	}

	/// <summary>
	/// Follows the counter of SetErrorHandling; see there.
	/// </summary>
	public bool Error => m_session.Error;

	public bool Enabled
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get => m_session.Enabled;
		[param: MarshalAs(UnmanagedType.U1)]
		set => m_session.Enabled = value;
	}

	/// <summary>
	/// Set by each successful exchange; cleared here or by Comm_BMSP.ResetAllServed.
	/// </summary>
	public bool Served
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get => m_session.Served;
		[param: MarshalAs(UnmanagedType.U1)]
		set => m_session.Served = value;
	}

	/// <summary>
	/// The node the session takes its packets from, e.g. the master found in slave mode.
	/// </summary>
	public byte srcNodeAll
	{
		set => m_session.Src = value;
	}

	/// <summary>
	/// Each failed exchange adds _inc to the error counter (up to _max), each successful one takes
	/// _dec off (down to 0); Error is on while the counter is at least _act.
	/// </summary>
	public void SetErrorHandling(uint _inc, uint _dec, uint _max, uint _act)
	{
		m_session.SetErrorHandling(_inc, _dec, _max, _act);
		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool getDataBit(uint _index)
	{
		lock (m_session)
		{
			return (m_session.In[_index / 8] & (1 << (int)(_index % 8))) != 0;
		}
	}

	public void setDataBit(uint _index, [MarshalAs(UnmanagedType.U1)] bool _value)
	{
		lock (m_session)
		{
			byte mask = (byte)(1 << (int)(_index % 8));
			byte[] data = m_session.DataOut(_index / 8 + 1);
			data[_index / 8] = (byte)(_value ? data[_index / 8] | mask : data[_index / 8] & ~mask);
		}
	}

	public byte getDataByte(uint _index)
	{
		lock (m_session)
		{
			return m_session.In[_index];
		}
	}

	public void setDataByte(uint _index, byte _value)
	{
		lock (m_session)
		{
			m_session.DataOut(_index + 1)[_index] = _value;
		}
	}

	public ushort getDataWord(uint _index)
	{
		lock (m_session)
		{
			return (ushort)(m_session.In[_index] | (m_session.In[_index + 1] << 8));
		}
	}

	public void setDataWord(uint _index, ushort _value)
	{
		lock (m_session)
		{
			byte[] data = m_session.DataOut(_index + 2);
			data[_index] = (byte)_value;
			data[_index + 1] = (byte)(_value >> 8);
		}
	}

	/// <summary>
	/// The whole data to send: _data from offset 0, with its length.
	/// </summary>
	public void setData(byte[] _data)
	{
		lock (m_session)
		{
			m_session.LenOut = 0;
			Array.Copy(_data, m_session.DataOut((uint)_data.Length), _data.Length);
		}
	}

	/// <summary>
	/// Value first, then the byte offset of the word.
	/// </summary>
	public void setDataShort(ushort _value, int _index)
	{
		setDataWord((uint)_index, _value);
	}
}
