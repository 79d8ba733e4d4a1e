/*
 * Declares the managed view of a COM server interface through which a client opens devices, reads
 * and writes per-axis values, runs commands and moves strings, files and recordings. The interface
 * has no managed implementation. The runtime binds it to the COM object by its GUID, and each call
 * crosses into the server with its arguments marshalled. Most members take a device id and an axis
 * number. A get_/set_ pair sharing a DispId forms one COM property indexed by those arguments. The
 * device id passed to OpenDevice or OpenDeviceEx is the only device argument that later calls and
 * CloseDevice take, so it is what ties them to the connection opened.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SCSERVEREXELib
{

	/// <summary>
	/// The GUID is the interface id the runtime asks the COM object for when a server object is
	/// cast to this type. If it does not match an interface the object supports, the cast fails
	/// with InvalidCastException instead of yielding a usable reference.
	/// </summary>
	[Guid("4E32303C-CACB-11D4-878E-0080AD7F1635")]
	[TypeLibType(4160)]
	[ComImport]
	public interface ISCServerExeInterface
	{
		/// <summary>
		/// The code of the last error the server raised.
		/// </summary>
		[DispId(1)]
		int LastError
		{
			// Like every member of this interface, the getter has no managed body, and the call is
			// forwarded to the COM object. No member uses PreserveSig, so a failing HRESULT from
			// the server reaches the caller as an exception, not as a return value.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			get;
		}

		/// <summary>
		/// lSerialBaud is the only int among these parameters. A rate such as 115200 would not fit
		/// the 32767 maximum of the short parameters. The sDevID given here is the key the other
		/// device calls pass back. Nothing is returned, so a failed open can only surface as an
		/// exception or through later calls.
		/// </summary>
		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OpenDevice(short sDevID, short sControllerType, short sCOMMType, short sAddrRx, short sAddrTx, int lSerialBaud, short sSerialPort, short sDebugMode);

		/// <summary>
		/// The axis's actual position in counts.
		/// </summary>
		[SpecialName]
		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_Position(short sDevID, short sAxis);

		/// <summary>
		/// From here on, a get_ and a set_ member with the same DispId are the read and write
		/// halves of one COM property that takes a device and an axis. C# cannot declare such a
		/// named, parameterized property, so both halves appear as SpecialName methods, called for
		/// example as get_Acceleration(dev, axis).
		/// </summary>
		[SpecialName]
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_Acceleration(short sDevID, short sAxis);

		/// <summary>
		/// The setter takes the same device and axis as its getter, followed by the value. The
		/// value is a 32-bit int, so a setting outside that range cannot be expressed through this
		/// member.
		/// </summary>
		[SpecialName]
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_Acceleration(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_Deceleration(short sDevID, short sAxis);

		[SpecialName]
		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_Deceleration(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_Speed(short sDevID, short sAxis);

		[SpecialName]
		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_Speed(short sDevID, short sAxis, [In] int pVal);

		/// <summary>
		/// AbsolutePosition and RelativePosition each have a getter and a setter under one DispId.
		/// Position, DesiredPosition and PositionError, by contrast, are read-only.
		/// </summary>
		[DispId(8)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_AbsolutePosition(short sDevID, short sAxis);

		[SpecialName]
		[DispId(8)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_AbsolutePosition(short sDevID, short sAxis, [In] int pVal);

		[DispId(9)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_RelativePosition(short sDevID, short sAxis);

		[SpecialName]
		[DispId(9)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_RelativePosition(short sDevID, short sAxis, [In] int pVal);

		/// <summary>
		/// DispId 10 has no set_ member, so the value can only be read through this interface.
		/// </summary>
		[DispId(10)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_DesiredPosition(short sDevID, short sAxis);

		/// <summary>
		/// Read-only, like DesiredPosition above: there is no setter under DispId 11.
		/// </summary>
		[DispId(11)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_PositionError(short sDevID, short sAxis);

		[SpecialName]
		[DispId(12)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_Velocity(short sDevID, short sAxis);

		/// <summary>
		/// MotionMode has a getter and a setter, while MotionStatus below has only a getter.
		/// </summary>
		[SpecialName]
		[DispId(13)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_MotionMode(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(13)]
		void set_MotionMode(short sDevID, short sAxis, [In] int pVal);

		[DispId(14)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_MotorOn(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(14)]
		void set_MotorOn(short sDevID, short sAxis, [In] int pVal);

		/// <summary>
		/// Read-only. A caller that needs to change motion state goes through commands such as
		/// Begin, Stop and Abort rather than through a setter here.
		/// </summary>
		[DispId(15)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_MotionStatus(short sDevID, short sAxis);

		/// <summary>
		/// PIDGainTerm (DispId 16) and PIDGain (DispId 54) are separate properties with separate
		/// ids. Writing one is not shown to change the other.
		/// </summary>
		[DispId(16)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_PIDGainTerm(short sDevID, short sAxis);

		[DispId(16)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_PIDGainTerm(short sDevID, short sAxis, [In] int pVal);

		[DispId(17)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_PIDIntegralTerm(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(17)]
		void set_PIDIntegralTerm(short sDevID, short sAxis, [In] int pVal);

		[DispId(18)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_PIDDifferentialTerm(short sDevID, short sAxis);

		[DispId(18)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_PIDDifferentialTerm(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[DispId(19)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_DACOffset(short sDevID, short sAxis);

		[DispId(19)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		void set_DACOffset(short sDevID, short sAxis, [In] int pVal);

		[DispId(20)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_DACLimit(short sDevID, short sAxis);

		[SpecialName]
		[DispId(20)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_DACLimit(short sDevID, short sAxis, [In] int pVal);

		/// <summary>
		/// Read-only: DispId 21 has no setter.
		/// </summary>
		[DispId(21)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_PIDOutput(short sDevID, short sAxis);

		[DispId(22)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_NoControl(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(22)]
		[SpecialName]
		void set_NoControl(short sDevID, short sAxis, [In] int pVal);

		[DispId(23)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_DACCommand(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(23)]
		[SpecialName]
		void set_DACCommand(short sDevID, short sAxis, [In] int pVal);

		[DispId(24)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_HighLimit(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(24)]
		void set_HighLimit(short sDevID, short sAxis, [In] int pVal);

		[DispId(25)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_LowLimit(short sDevID, short sAxis);

		[DispId(25)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_LowLimit(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(26)]
		int get_MaximumError(short sDevID, short sAxis);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(26)]
		void set_MaximumError(short sDevID, short sAxis, [In] int pVal);

		[DispId(27)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_PeakCurrentLimit(short sDevID, short sAxis);

		[DispId(27)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		void set_PeakCurrentLimit(short sDevID, short sAxis, [In] int pVal);

		[DispId(28)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_ContinuousCurrentLimit(short sDevID, short sAxis);

		[DispId(28)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		void set_ContinuousCurrentLimit(short sDevID, short sAxis, [In] int pVal);

		[DispId(29)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_CurrentFilterFactor(short sDevID, short sAxis);

		[DispId(29)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		void set_CurrentFilterFactor(short sDevID, short sAxis, [In] int pVal);

		/// <summary>
		/// MotorCurrent and MotorFault below are read-only, unlike the current limits and the
		/// filter factor above them.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(30)]
		[SpecialName]
		int get_MotorCurrent(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(31)]
		[SpecialName]
		int get_MotorFault(short sDevID, short sAxis);

		/// <summary>
		/// Read-only. The value comes back as a single int for the given device and axis.
		/// </summary>
		[SpecialName]
		[DispId(32)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_StatusRegister(short sDevID, short sAxis);

		/// <summary>
		/// InputsPort is read-only, while InputsLogic, OutputsPort and OutputsLogic that follow
		/// each have a setter under their shared DispId.
		/// </summary>
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(33)]
		int get_InputsPort(short sDevID, short sAxis);

		[DispId(34)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_InputsLogic(short sDevID, short sAxis);

		[SpecialName]
		[DispId(34)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_InputsLogic(short sDevID, short sAxis, [In] int pVal);

		[DispId(35)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_OutputsPort(short sDevID, short sAxis);

		[SpecialName]
		[DispId(35)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_OutputsPort(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[DispId(36)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_OutputsLogic(short sDevID, short sAxis);

		[DispId(36)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		void set_OutputsLogic(short sDevID, short sAxis, [In] int pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(37)]
		[SpecialName]
		int get_AnalogInputOffset(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(37)]
		void set_AnalogInputOffset(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[DispId(38)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_AnalogInputDeadBand(short sDevID, short sAxis);

		[DispId(38)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		void set_AnalogInputDeadBand(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(39)]
		int get_AnalogInputGain(short sDevID, short sAxis);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(39)]
		void set_AnalogInputGain(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(40)]
		int get_AnalogInputGainFactor(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(40)]
		[SpecialName]
		void set_AnalogInputGainFactor(short sDevID, short sAxis, [In] int pVal);

		/// <summary>
		/// Read-only and indexed only by device and axis. AnalogInputEx further down takes an extra
		/// sIndex to choose among inputs.
		/// </summary>
		[DispId(41)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_AnalogInput(short sDevID, short sAxis);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(42)]
		int get_CANReceiveAddress(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(42)]
		void set_CANReceiveAddress(short sDevID, short sAxis, [In] int pVal);

		[DispId(43)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_CANTransmitAddress(short sDevID, short sAxis);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(43)]
		void set_CANTransmitAddress(short sDevID, short sAxis, [In] int pVal);

		/// <summary>
		/// Read-only. It is indexed per device and axis like the other values, not per connection.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(44)]
		int get_CommErrorCode(short sDevID, short sAxis);

		[DispId(45)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_Configuration(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(45)]
		[SpecialName]
		void set_Configuration(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[DispId(46)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_ECAMEndIndex(short sDevID, short sAxis);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(46)]
		void set_ECAMEndIndex(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(47)]
		int get_ECAMGapSize(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(47)]
		[SpecialName]
		void set_ECAMGapSize(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[DispId(48)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_ECAMInterpolationMode(short sDevID, short sAxis);

		[SpecialName]
		[DispId(48)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_ECAMInterpolationMode(short sDevID, short sAxis, [In] int pVal);

		/// <summary>
		/// Read-only: DispId 49 has no setter. This breaks the ECAM run that continues with
		/// ECAMStartIndex under DispId 50.
		/// </summary>
		[DispId(49)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_EndMotionReason(short sDevID, short sAxis);

		[DispId(50)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_ECAMStartIndex(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(50)]
		void set_ECAMStartIndex(short sDevID, short sAxis, [In] int pVal);

		[DispId(51)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_ECAMWrapIndex(short sDevID, short sAxis);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(51)]
		void set_ECAMWrapIndex(short sDevID, short sAxis, [In] int pVal);

		/// <summary>
		/// DispId 52 is not used by any member here. The ids are not contiguous, and late-bound
		/// callers find members by these numbers, so each id must stay as the server defines it.
		/// </summary>
		[DispId(53)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_FollowerGearingRatio(short sDevID, short sAxis);

		[SpecialName]
		[DispId(53)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_FollowerGearingRatio(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(54)]
		int get_PIDGain(short sDevID, short sAxis);

		[DispId(54)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		void set_PIDGain(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[DispId(55)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_OutputsMode(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(55)]
		void set_OutputsMode(short sDevID, short sAxis, [In] int pVal);

		[DispId(56)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_AnalogOutputScale(short sDevID, short sAxis);

		[DispId(56)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_AnalogOutputScale(short sDevID, short sAxis, [In] int pVal);

		[DispId(57)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_RecordingGap(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(57)]
		[SpecialName]
		void set_RecordingGap(short sDevID, short sAxis, [In] int pVal);

		[DispId(58)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_RecordingLength(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(58)]
		void set_RecordingLength(short sDevID, short sAxis, [In] int pVal);

		/// <summary>
		/// RecordingStatus is read-only. RecordingGap, RecordingLength and RecordingVariables
		/// around it can be written before RecordingBegin is called.
		/// </summary>
		[DispId(59)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_RecordingStatus(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(60)]
		[SpecialName]
		int get_RecordingVariables(short sDevID, short sAxis);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(60)]
		void set_RecordingVariables(short sDevID, short sAxis, [In] int pVal);

		[DispId(61)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_SpecialMode(short sDevID, short sAxis);

		[DispId(61)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_SpecialMode(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[DispId(62)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_SearchSpeed(short sDevID, short sAxis);

		[SpecialName]
		[DispId(62)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_SearchSpeed(short sDevID, short sAxis, [In] int pVal);

		[DispId(63)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_TargetRadius(short sDevID, short sAxis);

		[DispId(63)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_TargetRadius(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(64)]
		int get_TargetRadiusTime(short sDevID, short sAxis);

		[SpecialName]
		[DispId(64)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_TargetRadiusTime(short sDevID, short sAxis, [In] int pVal);

		/// <summary>
		/// The server returns a BSTR, which the marshaller copies into a managed string and frees.
		/// A null BSTR arrives as a null string, so callers should not assume a non-null value.
		/// </summary>
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(65)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string get_FirmwareVersion(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(66)]
		[SpecialName]
		int get_WaitPeriod(short sDevID, short sAxis);

		[SpecialName]
		[DispId(66)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_WaitPeriod(short sDevID, short sAxis, [In] int pVal);

		/// <summary>
		/// This property is indexed by four values instead of two. sArrayType and sIndex are
		/// shorts, so an index above 32767 cannot be passed.
		/// </summary>
		[SpecialName]
		[DispId(67)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_ArrayElement(short sDevID, short sAxis, short sArrayType, short sIndex);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(67)]
		void set_ArrayElement(short sDevID, short sAxis, short sArrayType, short sIndex, [In] int pVal);

		/// <summary>
		/// Abort and the command methods after it return nothing and take only device and axis.
		/// Their outcome is seen through exceptions or by reading status properties afterwards.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(68)]
		void Abort(short sDevID, short sAxis);

		[DispId(69)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Begin(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(70)]
		void RecordingBegin(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(71)]
		void KillRepetative(short sDevID, short sAxis);

		/// <summary>
		/// LoadFlashParameters and SaveFlashParameters further down form a pair of commands with
		/// the same device and axis arguments.
		/// </summary>
		[DispId(72)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void LoadFlashParameters(short sDevID, short sAxis);

		[DispId(73)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ResetController(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(74)]
		void Stop(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(75)]
		void SaveFlashParameters(short sDevID, short sAxis);

		/// <summary>
		/// Read-only, like ProgramStatus under DispId 82. ProgramPointer under DispId 81 is the one
		/// program value here that can also be written.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(76)]
		int get_ProgramRTE(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(77)]
		void ProgramHalt(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(78)]
		void ProgramInitialize(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(79)]
		void ProgramKill(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(80)]
		void ProgramLoad(short sDevID, short sAxis);

		[DispId(81)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_ProgramPointer(short sDevID, short sAxis);

		[SpecialName]
		[DispId(81)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_ProgramPointer(short sDevID, short sAxis, [In] int pVal);

		[DispId(82)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_ProgramStatus(short sDevID, short sAxis);

		[DispId(83)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ProgramTrace(short sDevID, short sAxis);

		[DispId(84)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ProgramClearNumberStack(short sDevID, short sAxis);

		/// <summary>
		/// The label string is marshalled to a BSTR for the call and released afterwards. The
		/// caller keeps ownership of its managed string.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(85)]
		void ProgramExecute(short sDevID, short sAxis, [MarshalAs(UnmanagedType.BStr)] string bstrLabel);

		/// <summary>
		/// Test is one of the few members with no device id. It takes a single string as input.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(86)]
		void Test([In][MarshalAs(UnmanagedType.BStr)] string bstrss);

		/// <summary>
		/// ProgramStack and the string-returning members after it (ProgramUpload, RecordingUpload,
		/// ProgramNumberStack, ProgramDescriptionData) each return the server's BSTR as one managed
		/// string per device and axis.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(87)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string ProgramStack(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(88)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string ProgramUpload(short sDevID, short sAxis);

		[DispId(89)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string RecordingUpload(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[DispId(90)]
		string ProgramNumberStack(short sDevID, short sAxis);

		[DispId(91)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string ProgramDescriptionData(short sDevID, short sAxis);

		/// <summary>
		/// CloseDevice takes only the device id, not an axis. It acts on the id used with
		/// OpenDevice, not on one axis of it.
		/// </summary>
		[DispId(92)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void CloseDevice(short sDevID);

		/// <summary>
		/// Results come back through the ref and out parameters. Each ref short must be an assigned
		/// variable before the call, while lSerialBaud is out and need not be. The list mirrors
		/// OpenDevice's arguments, with sDevOpen added after the device id.
		/// </summary>
		[DispId(93)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetDeviceStatus(short sDevID, ref short sDevOpen, ref short sControllerType, ref short sCOMMType, ref short sAddrRx, ref short sAddrTx, out int lSerialBaud, ref short sSerialPort, ref short sDebugMode);

		/// <summary>
		/// Sends one string for the given device and returns the server's reply as a string. Both
		/// directions are marshalled as BSTR.
		/// </summary>
		[DispId(96)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		string SendStringToController(short sDevID, [MarshalAs(UnmanagedType.BStr)] string stOutString);

		/// <summary>
		/// Takes connection parameters instead of a device id. These are OpenDevice's arguments
		/// without sDevID and sDebugMode, so a connection can be checked before any id is assigned.
		/// The result is a short.
		/// </summary>
		[SpecialName]
		[DispId(97)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		short get_IsConnected(short sControllerType, short sCOMMType, short sAddrRx, short sAddrTx, int lSerialBaud, short sSerialPort);

		/// <summary>
		/// CANBaudRate is a per-axis int property like the others, separate from the lSerialBaud
		/// given when a device is opened.
		/// </summary>
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(98)]
		int get_CANBaudRate(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(98)]
		void set_CANBaudRate(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[DispId(99)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_CompareDistance(short sDevID, short sAxis);

		[DispId(99)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		void set_CompareDistance(short sDevID, short sAxis, [In] int pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(100)]
		[SpecialName]
		int get_CompareMode(short sDevID, short sAxis);

		[SpecialName]
		[DispId(100)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_CompareMode(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(101)]
		int get_PIDFeedForward(short sDevID, short sAxis);

		[SpecialName]
		[DispId(101)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_PIDFeedForward(short sDevID, short sAxis, [In] int pVal);

		[DispId(102)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_PeakCurrentDuration(short sDevID, short sAxis);

		[DispId(102)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_PeakCurrentDuration(short sDevID, short sAxis, [In] int pVal);

		/// <summary>
		/// The three RecordingTrigger properties (position, source and value) each have a getter
		/// and a setter under one DispId, 103 to 105.
		/// </summary>
		[SpecialName]
		[DispId(103)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_RecordingTriggerPosition(short sDevID, short sAxis);

		[SpecialName]
		[DispId(103)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_RecordingTriggerPosition(short sDevID, short sAxis, [In] int pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(104)]
		[SpecialName]
		int get_RecordingTriggerSource(short sDevID, short sAxis);

		[DispId(104)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		void set_RecordingTriggerSource(short sDevID, short sAxis, [In] int pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(105)]
		[SpecialName]
		int get_RecordingTriggerValue(short sDevID, short sAxis);

		[SpecialName]
		[DispId(105)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_RecordingTriggerValue(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(106)]
		int get_AnalogOutput(short sDevID, short sAxis);

		[DispId(106)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		void set_AnalogOutput(short sDevID, short sAxis, [In] int pVal);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(107)]
		int get_ProfileSmoothing(short sDevID, short sAxis);

		[SpecialName]
		[DispId(107)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_ProfileSmoothing(short sDevID, short sAxis, [In] int pVal);

		/// <summary>
		/// iWarning is passed by reference, so the caller supplies a variable and reads back
		/// whatever value the server leaves in it. The file is named by a path string, and the
		/// device id is the only addressing argument.
		/// </summary>
		[DispId(108)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ProgramDownload(short sDevID, [MarshalAs(UnmanagedType.BStr)] string bstrFileName, int iTargetFWVersion, int iTargetMacroBufferOffset, int iTargetMacroBuffSize, ref int iWarning);

		/// <summary>
		/// This member and the two CAN event calls after it take int device ids, where most members
		/// take short. A value above 32767 is accepted here but could not be passed to the
		/// short-typed members.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(109)]
		void SetMsgRecording(int iDevID, int iRecord);

		/// <summary>
		/// Opens a receive event for one address on the device. CANCloseRxEvent below takes only
		/// the device id, so it does not pick out a single address.
		/// </summary>
		[DispId(110)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void CANOpenRxEvent(int iDevID, int iRxAddress);

		[DispId(111)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void CANCloseRxEvent(int iDevID);

		[DispId(112)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_UserMode(short sDevID, short sAxis);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(112)]
		void set_UserMode(short sDevID, short sAxis, [In] int pVal);

		/// <summary>
		/// Indexed by device, axis and sIndex. The index is a short, so at most 32768 non-negative
		/// positions can be addressed.
		/// </summary>
		[DispId(113)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_UserModeParameter(short sDevID, short sAxis, short sIndex);

		[DispId(113)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_UserModeParameter(short sDevID, short sAxis, short sIndex, [In] int pVal);

		[DispId(114)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_AnalogInputsFilterCoefficient(short sDevID, short sAxis);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(114)]
		void set_AnalogInputsFilterCoefficient(short sDevID, short sAxis, [In] int pVal);

		/// <summary>
		/// Read-only, and the indexed counterpart of get_AnalogInput.
		/// </summary>
		[DispId(115)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int get_AnalogInputEx(short sDevID, short sAxis, short sIndex);

		/// <summary>
		/// pHandle is ref, so the value the server leaves in it can be passed back into
		/// GetNextConnectedDeviceId, which takes the same two parameters. pVal is out and is filled
		/// on each call.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(116)]
		void GetFirstConnectedDeviceId(ref int pHandle, out int pVal);

		[DispId(117)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetNextConnectedDeviceId(ref int pHandle, out int pVal);

		/// <summary>
		/// Events are keyed by listen address and channel number, not by device id. UnRegisterEvent
		/// and get_EventStatus take the same pair.
		/// </summary>
		[DispId(118)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RegisterEvent(short sListenAddress, short sChannelNumber);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(119)]
		void UnRegisterEvent(short sListenAddress, short sChannelNumber);

		/// <summary>
		/// Returns a string and also writes an int back through pNewVal. The caller must pass an
		/// assigned int variable for it.
		/// </summary>
		[DispId(120)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		string get_EventStatus(short sListenAddress, short sChannelNumber, ref int pNewVal);

		/// <summary>
		/// Extends OpenDevice with sChannelNumber before lSerialBaud, plus a trailing int lSper.
		/// Because the order differs from OpenDevice, arguments must be matched by position with
		/// care.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(121)]
		void OpenDeviceEx(short sDevID, short sControllerType, short sCOMMType, short sAddrRx, short sAddrTx, short sChannelNumber, int lSerialBaud, short sSerialPort, short sDebugMode, int lSper);

		/// <summary>
		/// lSper is the only parameter here passed by value. Every other value after sDevID comes
		/// back through ref or out, as in GetDeviceStatus.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(122)]
		void GetDeviceStatusEx(short sDevID, ref short sDevOpen, ref short sControllerType, ref short sCOMMType, ref short sAddrRx, ref short sAddrTx, ref short sChannelNumber, out int lSerialBaud, ref short sSerialPort, ref short sDebugMode, int lSper);

		/// <summary>
		/// The Ex form of get_IsConnected, taking sChannelNumber and lSper in addition.
		/// </summary>
		[DispId(123)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		short get_IsConnectedEx(short sControllerType, short sCOMMType, short sAddrRx, short sAddrTx, short sChannelNumber, int lSerialBaud, short sSerialPort, int lSper);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(124)]
		void CANOpenRxEventEx(int iDevID, int iRxAddress, int iChannelNumber);

		/// <summary>
		/// MotionProcedure and GetMotionProcedureStatus take the same device, axis and listen
		/// address. Status is read with the same three values used to start the procedure.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(125)]
		void MotionProcedure([In] short sDevID, [In] short sAxis, [In] short sListenAddress, [In][MarshalAs(UnmanagedType.BStr)] string bstrProgramLabel);

		[DispId(126)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int GetMotionProcedureStatus([In] short sDevID, [In] short sAxis, [In] short sListenAddress);

		/// <summary>
		/// The bit accessors take a device id and a bit number but no axis. Reads return int, and
		/// writes take an int value.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(127)]
		int GetInputBit([In] short sDevID, [In] short sBit);

		[DispId(128)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int GetOutputBit([In] short sDevID, [In] short sBit);

		[DispId(129)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetOutputBit([In] short sDevID, [In] short sBit, [In] int newVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(130)]
		void ProgramDownloadDat([In] short sDevID, [In][MarshalAs(UnmanagedType.BStr)] string bstrFileName);

		[DispId(131)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ProgramUploadToFile([In] short sDevID, [In][MarshalAs(UnmanagedType.BStr)] string bstrFileName);

		[DispId(132)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void DownloadFirmwareVersion([In] short sDevID, [In][MarshalAs(UnmanagedType.BStr)] string bstrFileName, [In][MarshalAs(UnmanagedType.BStr)] string bstrPass);

		[DispId(133)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int GetInputLogicBit([In] short sDevID, [In] short sBit);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(134)]
		void SetInputLogicBit([In] short sDevID, [In] short sBit, [In] int newVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(135)]
		int GetOutputLogicBit([In] short sDevID, [In] short sBit);

		[DispId(136)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetOutputLogicBit([In] short sDevID, [In] short sBit, [In] int newVal);

		/// <summary>
		/// Takes no arguments, so it is not tied to any device id.
		/// </summary>
		[DispId(137)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ShutDcomServer();

		/// <summary>
		/// The result is marshalled as a VARIANT into object. The caller must check its runtime
		/// type before using it. lTimeOut and lBufferLen are passed in with two further ints.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(138)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object RecordingUploadEx([In] short sDevID, [In] short sAxis, [In] int lTimeOut, [In] int lBufferLen, [In] int lSpare1, [In] int lSpare2);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(139)]
		int get_CaptureLocation(short sDevID, short sAxis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(140)]
		[SpecialName]
		int get_CaptureCounter(short sDevID, short sAxis);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(140)]
		void set_CaptureCounter(short sDevID, short sAxis, [In] int pVal);

		/// <summary>
		/// The setter is declared before its getter here. Member order must not change, because it
		/// fixes each method's slot in the COM interface. This property is per device, with no axis
		/// argument.
		/// </summary>
		[DispId(141)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_UserProtocol(short sDevID, [In] int pVal);

		[DispId(141)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		int get_UserProtocol(short sDevID);

		/// <summary>
		/// The data travels as a VARIANT passed by reference. The two short flags select the
		/// auxiliary transmit address and whether to wait for a reply, and the reply comes back as
		/// a string.
		/// </summary>
		[DispId(142)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		string SendCanRawData([In] short sDevID, [In] short sAddrAuxTx, [In] short sWaitRespond, [In][MarshalAs(UnmanagedType.Struct)] ref object variantInpData);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(143)]
		[SpecialName]
		int get_DecelerationLimit(short sDevID, short sAxis);

		[DispId(143)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void set_DecelerationLimit(short sDevID, short sAxis, [In] int pVal);

		/// <summary>
		/// This property reads and writes a single-precision float. It is the only non-int numeric
		/// property in the interface.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(144)]
		[SpecialName]
		float get_FAArrayVal(short sDevID, short sAxis, short sIndex);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(144)]
		void set_FAArrayVal(short sDevID, short sAxis, short sIndex, [In] float pVal);

		/// <summary>
		/// Enables or disables compare for the device and axis through an int argument.
		/// CompareDistance and CompareMode above hold the related settings.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(145)]
		void CompareEnable(short sDevID, short sAxis, [In] int lEnable);

		/// <summary>
		/// Unlike ProgramDownload, this variant returns a string and takes the controller type as a
		/// string. It also takes firmware and FPGA version numbers.
		/// </summary>
		[DispId(146)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		string ProgramDownload4M(short sDevID, [MarshalAs(UnmanagedType.BStr)] string bstrFileName, int lComStat, int lTargetFWVersion, int lTargetFPGAVersion, [MarshalAs(UnmanagedType.BStr)] string bstrControllerType, int lTargetMacroBuffSize);

		/// <summary>
		/// OutputWordClear and OutputWordSet each take a whole 32-bit word for the device, not a
		/// single bit number as SetOutputBit does.
		/// </summary>
		[DispId(147)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OutputWordClear(short sDevID, int lValue);

		[DispId(148)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OutputWordSet(short sDevID, int lValue);
	}
}
