namespace ATM_Lib.BMSP;

/// <summary>
/// State of the bus, cast 1:1 to and from the native BMSP.EState. NoComm: no cable or nothing heard
/// yet; Identified: our master runs the bus; Processing: a master runs the bus and serves our node;
/// Dead: the bus ran but nothing answers any more; Reset: the communication was closed.
/// </summary>
public enum EState
{
	NoComm,
	Identified,
	Processing,
	Dead,
	Reset
}
