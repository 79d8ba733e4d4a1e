/*
 * Error and state codes taken from the high 16 bits of a program status word by
 * ProgramStatus.ErrorCode. Values 0 to 3 give the program's run state, and the rest lie in bands
 * from 101 upward.
 */
namespace JalviRel.DeviceInterface.ZenviraXCD
{
    public enum EErrorCode
    {
        ProgramNotExecuted = 0,
        ProgramRunning = 1,
        ProgramFinished = 2,
        ProgramTerminated = 3,
        PositionError = 101,
        SoftwareLimitSwitch = 102,
        HardwareLimitSwitch = 103,
        Emergency = 104,
        MotorNotConnected = 105,
        EncoderError = 106,
        MotionTimeout = 115,
        OperationFailure = 120,
        AinOverVoltage = 121,
        AinOverCurrent = 122,
        AinOverVoltage2 = 123,
        MoveQueueFull = 202,
        MathematicalError = 204,
        UnsupportedMethod = 301,
        Timeout = 302,
    }
}
