/*
 * Gives managed code access to a COM server. Creating an instance of the class makes the runtime
 * create the COM object registered under the class's GUID. Every member is an extern stub that the
 * runtime forwards into that object through the interfaces the class implements. Most calls name a
 * controller by a device id, and per-axis values also by an axis number, so one object serves
 * whichever devices those ids select. Indexed values appear as get_/set_ method pairs that share a
 * dispatch id, with the value to write passed last. Text crosses the boundary as BSTRs, a few
 * results as VARIANTs, and server events arrive through the declared source interface.
 */
namespace SCSERVEREXELib {
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// ComImport means the members have no managed bodies: `new SCServerExeInterfaceClass()` makes
    /// the runtime create the COM object whose class id is the Guid below. FCanCreate records that
    /// clients may create this coclass. ClassInterfaceType.None means no extra class interface is
    /// generated, so calls reach the object only through the interfaces listed on the declaration.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("4E32303D-CACB-11D4-878E-0080AD7F1635")]
    [ComSourceInterfaces("SCSERVEREXELib._ISCServerExeInterfaceEvents\0\0")]
    public class SCServerExeInterfaceClass : ISCServerExeInterface, SCServerExeInterface, _ISCServerExeInterfaceEvents_Event {
        /// <summary>
        /// LastError has no setter and no device or axis argument, so its value is read from the
        /// object as a whole rather than chosen per device or axis.
        /// </summary>
        [DispId(1)]
        public virtual extern int LastError
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            get;
        }
        /// <summary>
        /// OpenDevice takes a device id with a link description: controller type, communication
        /// type, receive and transmit addresses, baud rate, serial port and debug mode. Most
        /// members below take the same device id first, and CloseDevice takes it alone. The baud
        /// rate is the only int among these arguments, so a value such as 115200, above the short
        /// limit of 32767, still fits.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern void OpenDevice(short sDevID, short sControllerType, short sCOMMType, short sAddrRx, short sAddrTx, int lSerialBaud, short sSerialPort, short sDebugMode);
        /// <summary>
        /// A read-only indexed value is a lone get_ method taking device id and axis; no set_
        /// method carries dispatch id 4.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern int get_Position(short sDevID, short sAxis);
        /// <summary>
        /// Raised by the server through its connection point, like the members above.
        /// </summary>
        public virtual extern event _ISCServerExeInterfaceEvents_CANRxEventEventHandler CANRxEvent;
        /// <summary>
        /// get_Acceleration and set_Acceleration share dispatch id 5 as the read and write halves
        /// of one indexed COM property. The pairs below follow the same shape: set_Speed(1, 0,
        /// 5000) and then get_Speed(1, 0) address the same indexed property with the same device id
        /// 1 and axis 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern int get_Acceleration(short sDevID, short sAxis);
        /// <summary>
        /// [In] on pVal means the value travels to the server only and nothing is copied back,
        /// unlike the ref arguments of GetDeviceStatus.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern void set_Acceleration(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern int get_Deceleration(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern void set_Deceleration(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern int get_Speed(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern void set_Speed(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// AbsolutePosition and RelativePosition are each readable and writable under their own
        /// dispatch ids, separate from the get-only Position.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern int get_AbsolutePosition(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern void set_AbsolutePosition(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        public virtual extern int get_RelativePosition(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        public virtual extern void set_RelativePosition(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// DesiredPosition, PositionError and Velocity are get-only like Position. Each read is one
        /// server call for one int, so a caller needing all three makes three calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        public virtual extern int get_DesiredPosition(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        public virtual extern int get_PositionError(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        public virtual extern int get_Velocity(short sDevID, short sAxis);
        /// <summary>
        /// MotionMode, and MotorOn below, carry their setting as a plain int. No enumeration or
        /// bool is declared here, so every int passes through unchanged and the server alone gives
        /// the numbers meaning.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        public virtual extern int get_MotionMode(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        public virtual extern void set_MotionMode(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        public virtual extern int get_MotorOn(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        public virtual extern void set_MotorOn(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// MotionStatus is get-only under dispatch id 15.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        public virtual extern int get_MotionStatus(short sDevID, short sAxis);
        /// <summary>
        /// The gain, integral and differential terms are separate read/write int pairs per device
        /// and axis. PIDGain under dispatch id 54 and PIDFeedForward under 101 are further
        /// independent properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        public virtual extern int get_PIDGainTerm(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        public virtual extern void set_PIDGainTerm(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        public virtual extern int get_PIDIntegralTerm(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        public virtual extern void set_PIDIntegralTerm(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        public virtual extern int get_PIDDifferentialTerm(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        public virtual extern void set_PIDDifferentialTerm(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// DACOffset, DACLimit, NoControl and DACCommand are read/write pairs; PIDOutput, declared
        /// between them, is get-only.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        public virtual extern int get_DACOffset(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        public virtual extern void set_DACOffset(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        public virtual extern int get_DACLimit(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        public virtual extern void set_DACLimit(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        public virtual extern int get_PIDOutput(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(22)]
        public virtual extern int get_NoControl(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(22)]
        public virtual extern void set_NoControl(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(23)]
        public virtual extern int get_DACCommand(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(23)]
        public virtual extern void set_DACCommand(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// HighLimit, LowLimit and MaximumError are independent ints. Nothing in this class checks
        /// that the low value stays below the high one, so whatever pair a caller sends reaches the
        /// server as given.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        public virtual extern int get_HighLimit(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        public virtual extern void set_HighLimit(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(25)]
        public virtual extern int get_LowLimit(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(25)]
        public virtual extern void set_LowLimit(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(26)]
        public virtual extern int get_MaximumError(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(26)]
        public virtual extern void set_MaximumError(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// PeakCurrentLimit, ContinuousCurrentLimit and CurrentFilterFactor are read/write.
        /// MotorCurrent and MotorFault after them are get-only.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(27)]
        public virtual extern int get_PeakCurrentLimit(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(27)]
        public virtual extern void set_PeakCurrentLimit(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(28)]
        public virtual extern int get_ContinuousCurrentLimit(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(28)]
        public virtual extern void set_ContinuousCurrentLimit(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(29)]
        public virtual extern int get_CurrentFilterFactor(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(29)]
        public virtual extern void set_CurrentFilterFactor(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(30)]
        public virtual extern int get_MotorCurrent(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(31)]
        public virtual extern int get_MotorFault(short sDevID, short sAxis);
        /// <summary>
        /// StatusRegister and InputsPort are get-only. InputsLogic, OutputsPort and OutputsLogic
        /// can also be written. Single bits of inputs, outputs and their logic are reached per
        /// device, without an axis, through GetInputBit and the bit methods further down.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(32)]
        public virtual extern int get_StatusRegister(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(33)]
        public virtual extern int get_InputsPort(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(34)]
        public virtual extern int get_InputsLogic(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(34)]
        public virtual extern void set_InputsLogic(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(35)]
        public virtual extern int get_OutputsPort(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(35)]
        public virtual extern void set_OutputsPort(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(36)]
        public virtual extern int get_OutputsLogic(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(36)]
        public virtual extern void set_OutputsLogic(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// The analog input offset, dead band, gain and gain factor are read/write ints per device
        /// and axis. AnalogInput after them is get-only, and AnalogInputEx further down adds an
        /// index.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(37)]
        public virtual extern int get_AnalogInputOffset(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(37)]
        public virtual extern void set_AnalogInputOffset(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(38)]
        public virtual extern int get_AnalogInputDeadBand(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(38)]
        public virtual extern void set_AnalogInputDeadBand(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(39)]
        public virtual extern int get_AnalogInputGain(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(39)]
        public virtual extern void set_AnalogInputGain(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(40)]
        public virtual extern int get_AnalogInputGainFactor(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(40)]
        public virtual extern void set_AnalogInputGainFactor(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(41)]
        public virtual extern int get_AnalogInput(short sDevID, short sAxis);
        /// <summary>
        /// The CAN receive and transmit addresses are per-axis read/write properties, separate from
        /// the sAddrRx and sAddrTx arguments that OpenDevice takes once per device.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(42)]
        public virtual extern int get_CANReceiveAddress(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(42)]
        public virtual extern void set_CANReceiveAddress(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(43)]
        public virtual extern int get_CANTransmitAddress(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(43)]
        public virtual extern void set_CANTransmitAddress(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// CommErrorCode is read per device and axis, unlike LastError, which takes no index.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(44)]
        public virtual extern int get_CommErrorCode(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(45)]
        public virtual extern int get_Configuration(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(45)]
        public virtual extern void set_Configuration(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// ECAMEndIndex, ECAMGapSize, ECAMInterpolationMode, ECAMStartIndex and ECAMWrapIndex are
        /// each a read/write int pair. EndMotionReason sits among them under dispatch id 49 but is
        /// get-only.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(46)]
        public virtual extern int get_ECAMEndIndex(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(46)]
        public virtual extern void set_ECAMEndIndex(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(47)]
        public virtual extern int get_ECAMGapSize(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(47)]
        public virtual extern void set_ECAMGapSize(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(48)]
        public virtual extern int get_ECAMInterpolationMode(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(48)]
        public virtual extern void set_ECAMInterpolationMode(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(49)]
        public virtual extern int get_EndMotionReason(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(50)]
        public virtual extern int get_ECAMStartIndex(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(50)]
        public virtual extern void set_ECAMStartIndex(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(51)]
        public virtual extern int get_ECAMWrapIndex(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(51)]
        public virtual extern void set_ECAMWrapIndex(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// FollowerGearingRatio, PIDGain, OutputsMode and AnalogOutputScale each travel as a single
        /// int. Any scaling of a value into that int is the caller's business.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(53)]
        public virtual extern int get_FollowerGearingRatio(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(53)]
        public virtual extern void set_FollowerGearingRatio(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(54)]
        public virtual extern int get_PIDGain(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(54)]
        public virtual extern void set_PIDGain(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(55)]
        public virtual extern int get_OutputsMode(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(55)]
        public virtual extern void set_OutputsMode(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(56)]
        public virtual extern int get_AnalogOutputScale(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(56)]
        public virtual extern void set_AnalogOutputScale(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// RecordingGap, RecordingLength and RecordingVariables are writable and RecordingStatus is
        /// get-only. The trigger settings sit under dispatch ids 103 to 105. The recorded data
        /// comes back through RecordingUpload as a string or RecordingUploadEx as a VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(57)]
        public virtual extern int get_RecordingGap(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(57)]
        public virtual extern void set_RecordingGap(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(58)]
        public virtual extern int get_RecordingLength(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(58)]
        public virtual extern void set_RecordingLength(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(59)]
        public virtual extern int get_RecordingStatus(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(60)]
        public virtual extern int get_RecordingVariables(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(60)]
        public virtual extern void set_RecordingVariables(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61)]
        public virtual extern int get_SpecialMode(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61)]
        public virtual extern void set_SpecialMode(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// SearchSpeed, TargetRadius, TargetRadiusTime and WaitPeriod are plain read/write int
        /// pairs per device and axis.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(62)]
        public virtual extern int get_SearchSpeed(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(62)]
        public virtual extern void set_SearchSpeed(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(63)]
        public virtual extern int get_TargetRadius(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(63)]
        public virtual extern void set_TargetRadius(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(64)]
        public virtual extern int get_TargetRadiusTime(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(64)]
        public virtual extern void set_TargetRadiusTime(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// The server's BSTR result is copied into a new managed string by the marshaler, which
        /// then frees the BSTR, so the caller holds only the managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(65)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_FirmwareVersion(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(66)]
        public virtual extern int get_WaitPeriod(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(66)]
        public virtual extern void set_WaitPeriod(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// ArrayElement adds two short indexes, an array type and an element index, after device id
        /// and axis, and the setter still takes the value last. Because the indexes are shorts, an
        /// element index above 32767 cannot be named.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(67)]
        public virtual extern int get_ArrayElement(short sDevID, short sAxis, short sArrayType, short sIndex);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(67)]
        public virtual extern void set_ArrayElement(short sDevID, short sAxis, short sArrayType, short sIndex, [In()] int pVal);
        /// <summary>
        /// Abort through SaveFlashParameters are void commands taking only device id and axis.
        /// Their only feedback here is an exception on a failing HRESULT, so any resulting state
        /// must be read back through properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(68)]
        public virtual extern void Abort(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(69)]
        public virtual extern void Begin(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(70)]
        public virtual extern void RecordingBegin(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(71)]
        public virtual extern void KillRepetative(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(72)]
        public virtual extern void LoadFlashParameters(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(73)]
        public virtual extern void ResetController(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(74)]
        public virtual extern void Stop(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(75)]
        public virtual extern void SaveFlashParameters(short sDevID, short sAxis);
        /// <summary>
        /// ProgramRTE is get-only. The program commands that follow use the same device id and axis
        /// arguments as the motion commands above.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(76)]
        public virtual extern int get_ProgramRTE(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(77)]
        public virtual extern void ProgramHalt(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(78)]
        public virtual extern void ProgramInitialize(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(79)]
        public virtual extern void ProgramKill(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(80)]
        public virtual extern void ProgramLoad(short sDevID, short sAxis);
        /// <summary>
        /// ProgramPointer can be read and written under dispatch id 81, while ProgramStatus is
        /// get-only.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(81)]
        public virtual extern int get_ProgramPointer(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(81)]
        public virtual extern void set_ProgramPointer(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(82)]
        public virtual extern int get_ProgramStatus(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(83)]
        public virtual extern void ProgramTrace(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(84)]
        public virtual extern void ProgramClearNumberStack(short sDevID, short sAxis);
        /// <summary>
        /// The label goes to the server as a BSTR. A managed null becomes a null BSTR, and nothing
        /// here rejects an empty label.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(85)]
        public virtual extern void ProgramExecute(short sDevID, short sAxis, [MarshalAs(UnmanagedType.BStr)] string bstrLabel);
        /// <summary>
        /// Test takes only a string and no device id, so no device is selected by its arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(86)]
        public virtual extern void Test([MarshalAs(UnmanagedType.BStr), In()] string bstrss);
        /// <summary>
        /// ProgramStack, ProgramUpload, RecordingUpload, ProgramNumberStack and
        /// ProgramDescriptionData each return one string, and the caller must parse any structure
        /// inside it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(87)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ProgramStack(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(88)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ProgramUpload(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(89)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string RecordingUpload(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(90)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ProgramNumberStack(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(91)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ProgramDescriptionData(short sDevID, short sAxis);
        /// <summary>
        /// CloseDevice takes only the device id, with no axis.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(92)]
        public virtual extern void CloseDevice(short sDevID);
        /// <summary>
        /// The arguments follow OpenDevice's order, with sDevOpen added after the device id. The
        /// shorts are ref, so the caller must pass assigned variables. The baud rate is out and
        /// needs no starting value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(93)]
        public virtual extern void GetDeviceStatus(short sDevID, ref short sDevOpen, ref short sControllerType, ref short sCOMMType, ref short sAddrRx, ref short sAddrTx, out int lSerialBaud, ref short sSerialPort, ref short sDebugMode);
        /// <summary>
        /// The text to send and the reply both cross as BSTRs, so the reply arrives as a new
        /// managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(96)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string SendStringToController(short sDevID, [MarshalAs(UnmanagedType.BStr)] string stOutString);
        /// <summary>
        /// get_IsConnected takes OpenDevice's arguments without the device id and debug mode, so it
        /// can be asked about a link described only by its settings. It returns a short rather than
        /// a bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(97)]
        public virtual extern short get_IsConnected(short sControllerType, short sCOMMType, short sAddrRx, short sAddrTx, int lSerialBaud, short sSerialPort);
        /// <summary>
        /// CANBaudRate is a per-axis read/write int like the other properties. It is separate from
        /// the serial baud rate passed to OpenDevice.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(98)]
        public virtual extern int get_CANBaudRate(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(98)]
        public virtual extern void set_CANBaudRate(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// CompareDistance and CompareMode are read/write pairs. CompareEnable further down takes
        /// its switch as an int argument rather than as a property.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(99)]
        public virtual extern int get_CompareDistance(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(99)]
        public virtual extern void set_CompareDistance(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(100)]
        public virtual extern int get_CompareMode(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(100)]
        public virtual extern void set_CompareMode(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(101)]
        public virtual extern int get_PIDFeedForward(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(101)]
        public virtual extern void set_PIDFeedForward(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// PeakCurrentDuration is another read/write pair, declared apart from the other current
        /// settings under dispatch id 102.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(102)]
        public virtual extern int get_PeakCurrentDuration(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(102)]
        public virtual extern void set_PeakCurrentDuration(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// The recording trigger position, source and value are three independent int pairs.
        /// Setting one does not touch the others through this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(103)]
        public virtual extern int get_RecordingTriggerPosition(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(103)]
        public virtual extern void set_RecordingTriggerPosition(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(104)]
        public virtual extern int get_RecordingTriggerSource(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(104)]
        public virtual extern void set_RecordingTriggerSource(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(105)]
        public virtual extern int get_RecordingTriggerValue(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(105)]
        public virtual extern void set_RecordingTriggerValue(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// AnalogOutput and ProfileSmoothing are read/write int pairs per device and axis.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(106)]
        public virtual extern int get_AnalogOutput(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(106)]
        public virtual extern void set_AnalogOutput(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(107)]
        public virtual extern int get_ProfileSmoothing(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(107)]
        public virtual extern void set_ProfileSmoothing(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// ProgramDownload takes the file name and the firmware and macro buffer figures by value.
        /// It takes iWarning by ref, so the server can write into the caller's variable. Because it
        /// is ref, not out, that variable must be assigned before the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(108)]
        public virtual extern void ProgramDownload(short sDevID, [MarshalAs(UnmanagedType.BStr)] string bstrFileName, int iTargetFWVersion, int iTargetMacroBufferOffset, int iTargetMacroBuffSize, ref int iWarning);
        /// <summary>
        /// SetMsgRecording and the CAN receive methods take int device ids where most members take
        /// shorts, so a short id widens implicitly at the call site.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(109)]
        public virtual extern void SetMsgRecording(int iDevID, int iRecord);
        /// <summary>
        /// CANOpenRxEvent takes a device id and receive address, while CANCloseRxEvent takes the
        /// device id alone.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(110)]
        public virtual extern void CANOpenRxEvent(int iDevID, int iRxAddress);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(111)]
        public virtual extern void CANCloseRxEvent(int iDevID);
        /// <summary>
        /// UserMode is a read/write pair. UserModeParameter adds a short sIndex before the value,
        /// so one dispatch id, 113, covers a whole indexed set.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(112)]
        public virtual extern int get_UserMode(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(112)]
        public virtual extern void set_UserMode(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(113)]
        public virtual extern int get_UserModeParameter(short sDevID, short sAxis, short sIndex);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(113)]
        public virtual extern void set_UserModeParameter(short sDevID, short sAxis, short sIndex, [In()] int pVal);
        /// <summary>
        /// The filter coefficient is per device and axis. AnalogInputEx after it is get-only and
        /// adds a short index to pick which input is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(114)]
        public virtual extern int get_AnalogInputsFilterCoefficient(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(114)]
        public virtual extern void set_AnalogInputsFilterCoefficient(short sDevID, short sAxis, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(115)]
        public virtual extern int get_AnalogInputEx(short sDevID, short sAxis, short sIndex);
        /// <summary>
        /// pHandle is ref and pVal is out, so the handle value left by GetFirstConnectedDeviceId
        /// can be passed back into GetNextConnectedDeviceId on the following call. Neither takes a
        /// device id, and the value that ends such a walk is set by the server.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(116)]
        public virtual extern void GetFirstConnectedDeviceId(ref int pHandle, out int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(117)]
        public virtual extern void GetNextConnectedDeviceId(ref int pHandle, out int pVal);
        /// <summary>
        /// RegisterEvent, UnRegisterEvent and get_EventStatus are keyed by a listen address and
        /// channel number rather than by a device id.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(118)]
        public virtual extern void RegisterEvent(short sListenAddress, short sChannelNumber);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(119)]
        public virtual extern void UnRegisterEvent(short sListenAddress, short sChannelNumber);
        /// <summary>
        /// get_EventStatus returns a string and also writes pNewVal through ref, so the caller
        /// receives two results from one call and must pass an assigned int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(120)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_EventStatus(short sListenAddress, short sChannelNumber, ref int pNewVal);
        /// <summary>
        /// OpenDeviceEx takes OpenDevice's arguments with sChannelNumber inserted after sAddrTx and
        /// an int lSper appended. The arguments are positional, so code moving from OpenDevice must
        /// shift baud rate, port and debug mode one place to the right.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(121)]
        public virtual extern void OpenDeviceEx(short sDevID, short sControllerType, short sCOMMType, short sAddrRx, short sAddrTx, short sChannelNumber, int lSerialBaud, short sSerialPort, short sDebugMode, int lSper);
        /// <summary>
        /// Here lSper is passed by value and nothing comes back through it. The shorts are ref and
        /// the baud rate is out, as in GetDeviceStatus.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(122)]
        public virtual extern void GetDeviceStatusEx(short sDevID, ref short sDevOpen, ref short sControllerType, ref short sCOMMType, ref short sAddrRx, ref short sAddrTx, ref short sChannelNumber, out int lSerialBaud, ref short sSerialPort, ref short sDebugMode, int lSper);
        /// <summary>
        /// get_IsConnectedEx extends get_IsConnected the same way OpenDeviceEx extends OpenDevice:
        /// it adds a channel number after sAddrTx and a trailing lSper.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(123)]
        public virtual extern short get_IsConnectedEx(short sControllerType, short sCOMMType, short sAddrRx, short sAddrTx, short sChannelNumber, int lSerialBaud, short sSerialPort, int lSper);
        /// <summary>
        /// CANOpenRxEventEx adds an int channel number to CANOpenRxEvent's arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(124)]
        public virtual extern void CANOpenRxEventEx(int iDevID, int iRxAddress, int iChannelNumber);
        /// <summary>
        /// MotionProcedure and GetMotionProcedureStatus share the device id, axis and listen
        /// address triple. A status query must pass the same three values to refer to the same
        /// procedure.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(125)]
        public virtual extern void MotionProcedure([In()] short sDevID, [In()] short sAxis, [In()] short sListenAddress, [In(), MarshalAs(UnmanagedType.BStr)] string bstrProgramLabel);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(126)]
        public virtual extern int GetMotionProcedureStatus([In()] short sDevID, [In()] short sAxis, [In()] short sListenAddress);
        /// <summary>
        /// The bit methods take a device id and a bit number but no axis. Bit values cross as int
        /// in both directions.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(127)]
        public virtual extern int GetInputBit([In()] short sDevID, [In()] short sBit);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(128)]
        public virtual extern int GetOutputBit([In()] short sDevID, [In()] short sBit);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(129)]
        public virtual extern void SetOutputBit([In()] short sDevID, [In()] short sBit, [In()] int newVal);
        /// <summary>
        /// ProgramDownloadDat and ProgramUploadToFile hand the server a file name rather than data.
        /// The path is interpreted by the server process, not by this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(130)]
        public virtual extern void ProgramDownloadDat([In()] short sDevID, [In(), MarshalAs(UnmanagedType.BStr)] string bstrFileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(131)]
        public virtual extern void ProgramUploadToFile([In()] short sDevID, [In(), MarshalAs(UnmanagedType.BStr)] string bstrFileName);
        /// <summary>
        /// The file name and the pass string both cross as BSTRs in the same call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(132)]
        public virtual extern void DownloadFirmwareVersion([In()] short sDevID, [In(), MarshalAs(UnmanagedType.BStr)] string bstrFileName, [In(), MarshalAs(UnmanagedType.BStr)] string bstrPass);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(133)]
        public virtual extern int GetInputLogicBit([In()] short sDevID, [In()] short sBit);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(134)]
        public virtual extern void SetInputLogicBit([In()] short sDevID, [In()] short sBit, [In()] int newVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(135)]
        public virtual extern int GetOutputLogicBit([In()] short sDevID, [In()] short sBit);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(136)]
        public virtual extern void SetOutputLogicBit([In()] short sDevID, [In()] short sBit, [In()] int newVal);
        /// <summary>
        /// ShutDcomServer takes no device id or any other argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(137)]
        public virtual extern void ShutDcomServer();
        /// <summary>
        /// The VARIANT result is converted by the runtime to the matching managed type, for example
        /// a SAFEARRAY to a managed array, so callers must inspect or cast the returned object.
        /// lSpare1 and lSpare2 are passed to the server as given.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(138)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object RecordingUploadEx([In()] short sDevID, [In()] short sAxis, [In()] int lTimeOut, [In()] int lBufferLen, [In()] int lSpare1, [In()] int lSpare2);
        /// <summary>
        /// CaptureLocation is get-only, while CaptureCounter can also be written.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(139)]
        public virtual extern int get_CaptureLocation(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(140)]
        public virtual extern int get_CaptureCounter(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(140)]
        public virtual extern void set_CaptureCounter(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// UserProtocol takes only the device id, with no axis. Its setter is declared before its
        /// getter, and both use dispatch id 141.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(141)]
        public virtual extern void set_UserProtocol(short sDevID, [In()] int pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(141)]
        public virtual extern int get_UserProtocol(short sDevID);
        /// <summary>
        /// variantInpData crosses as a VARIANT passed by reference. The caller therefore passes an
        /// object variable, boxed if it holds a value type, and the reply comes back as a separate
        /// string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(142)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string SendCanRawData([In()] short sDevID, [In()] short sAddrAuxTx, [In()] short sWaitRespond, [In(), MarshalAs(UnmanagedType.Struct)] ref object variantInpData);
        /// <summary>
        /// DecelerationLimit is its own read/write pair under dispatch id 143, separate from
        /// Deceleration under 6.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(143)]
        public virtual extern int get_DecelerationLimit(short sDevID, short sAxis);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(143)]
        public virtual extern void set_DecelerationLimit(short sDevID, short sAxis, [In()] int pVal);
        /// <summary>
        /// FAArrayVal is the only property here carried as a float, so values keep about seven
        /// significant digits. For example, 16777217 cannot be held exactly and arrives as
        /// 16777216.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(144)]
        public virtual extern float get_FAArrayVal(short sDevID, short sAxis, short sIndex);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(144)]
        public virtual extern void set_FAArrayVal(short sDevID, short sAxis, short sIndex, [In()] float pVal);
        /// <summary>
        /// lEnable is an int; any meaning beyond the number is defined by the server.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(145)]
        public virtual extern void CompareEnable(short sDevID, short sAxis, [In()] int lEnable);
        /// <summary>
        /// ProgramDownload4M returns a string where ProgramDownload uses a ref warning. It takes
        /// the controller type as a string, unlike the short controller type that OpenDevice takes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(146)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ProgramDownload4M(short sDevID, [MarshalAs(UnmanagedType.BStr)] string bstrFileName, int lComStat, int lTargetFWVersion, int lTargetFPGAVersion, [MarshalAs(UnmanagedType.BStr)] string bstrControllerType, int lTargetMacroBuffSize);
        /// <summary>
        /// OutputWordClear and OutputWordSet take a whole int word per device with no axis, unlike
        /// the single-bit output methods above.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(147)]
        public virtual extern void OutputWordClear(short sDevID, int lValue);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(148)]
        public virtual extern void OutputWordSet(short sDevID, int lValue);
    }}
