/*
 * Lists warning codes as plain values from 0, not combinable bit flags.
 */
namespace SCSERVEREXELib
{

public enum enumCrsMacroWarningsCodes : int
{
	enumCrsNONE_Warning = 0,
	enumCrsOFFSET_Warning,
	enumCrsTARGET_Warning,
}
}
