/*
 * Command codes carried in the third header byte of each reply, which ParseResponse uses to choose
 * a typed response class.
 */
namespace JalviRel.DeviceInterface.ZenviraXCD
{
    public enum ECommandId
    {
        NONE = 0,
        Move = 1,
        AssignInt = 2,
        AssignFloat = 3,
        Home = 4,
        VelocityLoop = 6,
        OpenLoop = 7,
        SaveParameters = 13,
        RestoreParameters = 14,
        SetAddress = 16,
        Enable = 17,
        Disable = 18,
        GetVersion = 19,
        Monitor = 20,
        MonitorAddress = 21,
        Kill = 23,
        ReportInt = 25,
        ReportFloat = 26,
        Configure = 32,
        PositionPulseInc = 33,
        StartProgram = 45,
        StopProgram = 46,
        EraseFlash = 51,
        WriteFlash = 52,
        GetConfRevision = 55,

		Config = 80,
        GetVars = 96,

        SetIp = 12,
        /// <summary>
        /// AddVectors shares the value 14 with RestoreParameters, so a reply carrying 14 compares
        /// equal to both, and the name ToString gives is not fixed by this code.
        /// </summary>
        AddVectors = 14,
        SetPowerSupply = 64,
        GetIp = 69,
        SetLicence = 70,
        GetLicence = 71,

        HomeMulti = 101,
		GetStatus = 102,
		SetOrigin = 103,
		KillAll = 105,
        SetTriggerPolarity = 106,
        Joystick = 107,
        CenterJoystick = 110,
        RasterData = 108,
        RasterMode = 109,
        MoveMulti = 111,
    }
}
