namespace ATM_Lib.BMSP;

using System;

/// <summary>
/// Definition of one session, as Comm_BMSP.AddSession(SessionDef, ...) takes it.
/// </summary>
public struct SessionDef
{
	public EPacketType PacketType;

	public Byte Port;

	public Byte AddrSrc;

	public Byte AddrDst;

	public UInt32 DataLengthMax;
}
