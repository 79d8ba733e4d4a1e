/*
 * Gives one bit per member, 0x1 up to 0x200, so flags can be ANDed with an int error value.
 */
namespace SCSERVEREXELib
{

public enum enumCrsMacroRunTimeErrorMasks : int
{
	enumCrsQR3_X_RunTimeErr = 0x1,
	enumCrsQR3_Y_RunTimeErr = 0x2,
	enumCrsQR3_Z_RunTimeErr = 0x4,
	enumCrsQR3_W_RunTimeErr = 0x8,
	enumCrsQR3_E_RunTimeErr = 0x10,
	enumCrsQR3_F_RunTimeErr = 0x20,
	enumCrsQR3_G_RunTimeErr = 0x40,
	enumCrsQR3_H_RunTimeErr = 0x80,
	enumCrsQR3_U_RunTimeErr = 0x100,
	enumCrsQR3_V_RunTimeErr = 0x200,
}
}
