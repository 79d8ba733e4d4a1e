/*
 * Protocol type codes 0 to 3 by declaration order; reordering changes them.
 */
namespace SCSERVEREXELib
{

public enum enumCrsProtocolTypes : int
{
	enumCrsProtocolType_PnrCARS = 0,
	enumCrsProtocolType_PnrMaintenance,
	enumCrsProtocolType_PnrSaveToFlash,
	enumCrsProtocolType_PnrOperational,
}
}
