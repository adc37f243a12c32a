namespace ATM_Lib.BMSP;

/// <summary>
/// Packet type of a session, cast 1:1 to the native BMSP.EPacketType. REQ: request with reply
/// between two nodes; Short: a short packet sent to a port (it needs a port number).
/// </summary>
public enum EPacketType
{
	REQ,
	Short
}
