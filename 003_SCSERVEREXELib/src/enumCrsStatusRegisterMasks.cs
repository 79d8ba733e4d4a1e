/*
 * Names only bit 0x20 of the status register as a mask.
 */
namespace SCSERVEREXELib
{

public enum enumCrsStatusRegisterMasks : int
{
	enumCrsSR_InTargetRadios = 0x20,
}
}
