/*
 * Holds single-bit masks, 0x1 to 0x200; ANDing a status int with one shows whether that bit is
 * set.
 */
namespace SCSERVEREXELib
{

public enum enumCrsMacroRunningStatusMasks : int
{
	enumCrsQR1_X_Running = 0x1,
	enumCrsQR1_Y_Running = 0x2,
	enumCrsQR1_Z_Running = 0x4,
	enumCrsQR1_W_Running = 0x8,
	enumCrsQR1_E_Running = 0x10,
	enumCrsQR1_F_Running = 0x20,
	enumCrsQR1_G_Running = 0x40,
	enumCrsQR1_H_Running = 0x80,
	enumCrsQR1_U_Running = 0x100,
	enumCrsQR1_V_Running = 0x200,
}
}
