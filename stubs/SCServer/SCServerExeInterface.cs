// Stand-in for the SCServer COM server's coclass interface (003 holds the real interop face).
// COM does not exist on this machine, so this interface carries exactly the members that FlexDC
// calls, with 003's signatures, and SCServerExeInterfaceClass implements them.
namespace SCSERVEREXELib
{
    public interface SCServerExeInterface
    {
        int LastError { get; }

        void OpenDeviceEx(short sDevID, short sControllerType, short sCOMMType, short sAddrRx, short sAddrTx, short sChannelNumber, int lSerialBaud, short sSerialPort, short sDebugMode, int lSper);

        short get_IsConnectedEx(short sControllerType, short sCOMMType, short sAddrRx, short sAddrTx, short sChannelNumber, int lSerialBaud, short sSerialPort, int lSper);

        void CloseDevice(short sDevID);

        void GetFirstConnectedDeviceId(ref int pHandle, out int pVal);

        void GetNextConnectedDeviceId(ref int pHandle, out int pVal);

        void ProgramDownloadDat(short sDevID, string bstrFileName);

        string SendStringToController(short sDevID, string stOutString);

        void SaveFlashParameters(short sDevID, short sAxis);

        void ProgramExecute(short sDevID, short sAxis, string bstrLabel);

        void ProgramClearNumberStack(short sDevID, short sAxis);

        void ProgramHalt(short sDevID, short sAxis);

        void ProgramKill(short sDevID, short sAxis);

        int get_ProgramRTE(short sDevID, short sAxis);

        int get_ProgramPointer(short sDevID, short sAxis);

        int get_ArrayElement(short sDevID, short sAxis, short sArrayType, short sIndex);

        void set_ArrayElement(short sDevID, short sAxis, short sArrayType, short sIndex, int pVal);

        void set_Speed(short sDevID, short sAxis, int pVal);

        void set_AbsolutePosition(short sDevID, short sAxis, int pVal);

        void set_MotorOn(short sDevID, short sAxis, int pVal);

        void Stop(short sDevID, short sAxis);

        int get_Position(short sDevID, short sAxis);

        int get_Velocity(short sDevID, short sAxis);

        int get_PositionError(short sDevID, short sAxis);

        int get_MotionStatus(short sDevID, short sAxis);

        int get_EndMotionReason(short sDevID, short sAxis);

        int get_MotorFault(short sDevID, short sAxis);

        int get_InputsPort(short sDevID, short sAxis);

        int get_OutputsPort(short sDevID, short sAxis);

        void set_OutputsPort(short sDevID, short sAxis, int pVal);
    }
}
