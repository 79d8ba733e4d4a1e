/*
 * Two special motion modes: None is 0 and the other implicitly 1.
 */
namespace SCSERVEREXELib
{

public enum enumCrsMotionSpecialMode : int
{
	enumCrsSM_None = 0,
	enumCrsSM_Repetative,
}
}
