/*
 * Seven one-bit motion status masks, 0x1 to 0x40, testable together in one int.
 */
namespace SCSERVEREXELib
{

public enum enumCrsMotionStatusMask : int
{
	enumCrsMS_InMotion = 0x1,
	enumCrsMS_InStop = 0x2,
	enumCrsMS_InAcc = 0x4,
	enumCrsMS_InDcc = 0x8,
	enumCrsMS_InWaitInput = 0x10,
	enumCrsMS_InPTPStop = 0x20,
	enumCrsMS_InWait = 0x40,
}
}
