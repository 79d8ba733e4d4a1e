/*
 * Motion mode codes 0, 1, 3 and 7; Jogging gets 1 implicitly.
 */
namespace SCSERVEREXELib
{

public enum enumCrsMotionModes : int
{
	enumCrsMM_PointToPoint = 0,
	enumCrsMM_Jogging,
	enumCrsMM_Gear = 3,
	enumCrsMM_Joystick = 7,
}
}
