using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Threading;
using JalviRel.DeviceInterface.Zenvira.Properties;
using JalviRel.DeviceInterface.ZenviraXCD;
using JalviRel.ScanDevices;
using SCSERVEREXELib;

namespace JalviRel.DeviceInterface.Zenvira
{


    public class FlexDC : IPositioner, IDeviceController, ITriggerSource, ILicenseData, IDeviceError
    {
        private const int INPUT_XY_SYSTEM_BOX_PRESENT = 0x0080; // Bit 7
        private const int INPUT_Z_ELECTROMETER_DETECT_0 = 0x0001; // Bit 0
        private const int INPUT_Z_ELECTROMETER_DETECT_1 = 0x0002; // Bit 1
        private const int INPUT_Z_SYSTEM_BOX_PRESENT = 0x0080; // Bit 7

        private const int OUTPUT_XY_LASER_ENABLE = 0x0001; // Bit 0
        private const int OUTPUT_XY_PIEZO_ENABLE = 0x0002; // Bit 1

        private const int OUTPUT_Z_ELECTROMETER_GAIN_0 = 0x0020; // Bit 5
        private const int OUTPUT_Z_ELECTROMETER_GAIN_1 = 0x0002; // Bit 1
        private const int OUTPUT_Z_ELECTROMETER_GAIN_2 = 0x0001; // Bit 0

        //Array indexes
        private const short HOME_DONE_INDEX_X   = 90;
        private const short HOME_DONE_INDEX_Y   = 91;
        private const short HOME_DONE_INDEX_Z   = 92;

        private const short TRIGGER_MODE_INDEX_X = 93;
        private const short TRIGGER_MODE_INDEX_Y = 94;

        private const short CONTROLLER_ID_INDEX = 99;

        private const short LICENSE_DATA_VERSION = 50;
        private const short LICENSE_DATA_START_INDEX = 51;

        private const Int32 LICENSE_VERSION = 1;
        private const Int32 BITS_PER_ITEM = 30;
        private const Int32 LICENSE_DATA_BYTES = 58;
        private const Int32 LICENSE_DATA_BITS = LICENSE_DATA_BYTES * 8;
        private const short HOME_DONE = 1;

        private const Int32 CONTROLLER_ID_XY = 11111111;
        private const Int32 CONTROLLER_ID_Z = 22222222;
        private const Int32 PULSE_WIDTH_MODE = 1;

        public const Int32 COUNTS_PER_M = 20000000;

        //Macro programmes + axes
        private const short AXIS_1 = (short)88;     //ASCII Code 'X'     
        private const short AXIS_2 = (short)89;     //ASCII Code 'Y'           
        private const short AXIS_BOTH = (short)66;  //ASCII Code 'B'
        /// <summary>
        /// The MACRO constants have the same values as the AXIS constants ('X', 'Y', 'B'), and the
        /// code uses them interchangeably as macro and axis selectors.
        /// </summary>
        private const short MACRO_1 = (short)88;
        private const short MACRO_2 = (short)89;
        private const short MACRO_BOTH = (short)66;

        /// <summary>
        /// 10 ticks of the 100 ms timer, which is about one second.
        /// </summary>
        private const int STATUS_CHECK_PERIOD = 10; //By multiples of the timer interval

        private const int TCP_PORT = 4000;
        
        enum EElectrometerDetectBits
        {
            Mask = INPUT_Z_ELECTROMETER_DETECT_0 | INPUT_Z_ELECTROMETER_DETECT_1,
            None = 0,
            HighSpeed = INPUT_Z_ELECTROMETER_DETECT_0,
            Standard = INPUT_Z_ELECTROMETER_DETECT_1,
            Error = INPUT_Z_ELECTROMETER_DETECT_0 | INPUT_Z_ELECTROMETER_DETECT_1
        }

        /// <summary>
        /// The gain bits are not contiguous (bits 5, 1 and 0), so Mask is 0x23. x100 is 0x21, x1000
        /// is 0x03 and x10000 is 0x23.
        /// </summary>
        enum EElectrometerGainBits
        {
            Mask = OUTPUT_Z_ELECTROMETER_GAIN_0 | OUTPUT_Z_ELECTROMETER_GAIN_1 | OUTPUT_Z_ELECTROMETER_GAIN_2,
            x1      = 0,
            x10     = OUTPUT_Z_ELECTROMETER_GAIN_2,
            x100    = OUTPUT_Z_ELECTROMETER_GAIN_0 | OUTPUT_Z_ELECTROMETER_GAIN_2,
            x1000   = OUTPUT_Z_ELECTROMETER_GAIN_1 | OUTPUT_Z_ELECTROMETER_GAIN_2,
            x10000  = OUTPUT_Z_ELECTROMETER_GAIN_0 | OUTPUT_Z_ELECTROMETER_GAIN_1 | OUTPUT_Z_ELECTROMETER_GAIN_2
        }

        /// <summary>
        /// The ordinal of each member is sent to the controller as the array code (AR = 0, PA = 5,
        /// QF = 8, PG = 11). Reordering or inserting members changes which array is addressed.
        /// </summary>
        enum EFlexDcArrays : short
        {
            AR, // allow remote programs to use this array (nbr)
            CV, // Variables for open loop
            IA, // I/O ACCESS
            TD, // is the timer interval added to CC prog (tick)
            QB,
            PA,
            ZI,
            XI,
            QF,
            CA,
            DA,
            PG, // PULSE TRAIN/PULSE GENERATOR PARAMETERS (msg)
            GP,
            FA,
            FV,
            FF,
            KD,
            KI,
            KP,
            RG,
            ZE, // ERROR THRESHOLD TO STOP AXIS (cnts)
            ET, // END OF TIME (msec)
        };

        /// <summary>
        /// These values are element indices within the PG array of the triggered axis.
        /// </summary>
        enum ETriggerParams
        {
            Mode = 1,                   // 0 - OFF, 1 - POSITION BASED, 2 - FIXED DISTANCE, 3 - FIXED TIME
            Distance = 2,               //  param: trigger distance fixed in counts 
            Start = 3,                  //  param: start position in counts
            End = 4,                    //  param: end position in counts
            PulseWidth = 5,             //  pulse width in ms (can be 1-250ms if PULSE_MODE = 0, or 10-25000us if PULSE_MODE=1)
            PulseWidthMode = 6,         //  pulse width mode: 0 - Fixed time, 1 - Fixed position (individual event generators - single)
            Polarity = 7                //  polarity of inversion of the output signals
        }

        enum EErrorCodes
        {
            OK                                      =  0                              /*!<Data OK>                              */,
            BAD_KEYWORD_AXIS                        =  1                              /*!<Bad Axis Argument (Keyword)>          */,
            SYNTAX_ERROR                            =  2                              /*!<Command Syntax Error>                 */,
            BAD_ARRAY_INDEX                         =  3                              /*!<Bad array Index Value Range Error>    */,
            NOT_IN_SCOPE                            =  4                              /*!<Macro Symbol Not In Scope>            */,
            BAD_NUMBER_RANGE                        =  5                              /*!<Bad Numerical Param.Value>            */,
            READ_ONLY                               =  6                              /*!<This Parameter Is Read-Only           */,
            NOT_AN_ARRAY                            =  7                              /*!<This Parameter Is Not An Array        */,
            AN_ARRAY                                =  8                              /*!<This Parameter Is An Array.           */,
            RECEIVE_BUF_FULL                        =  9                              /*!<Receive Buffer Full>                  */,
            TOO_LONG_MESSAGE                        = 10                              /*!<Too Long Message>                     */,
            FAIL_ERASE_FLASH                        = 11                              /*!<Failure Of Flash Section Erase.       */,
            FAIL_WRITE_FLASH                        = 12                              /*!<Failure Of Write To Flash	         */,
            TOO_LARGE_NUMBER                        = 13                              /*!<Received Number Is Too Large          */,
            WRONG_MOTION_PARAM                      = 14                              /*!<Bad Motion Parameters                 */,
            WRONG_RECORD_PARAM                      = 15                              /*!<Bad Record Parameters                 */,
            STILL_RECORDING                         = 16                              /*!<Recording Data Not Yet Available.     */,
            NO_RECORDING_DATA                       = 17                              /*!<No Data Recorded                      */,
            CAN_BAD_ARRAY_CODE                      = 18                              /*!<Bad CAN Array Code                    */,
            CAN_BAD_LENGTH                          = 19                              /*!<Bad CAN Message Length                */,
            STACK_FULL                              = 20                              /*!<Push Failure - Stack Full             */,
            STACK_EMPTY                             = 21                              /*!<Pop Failure - Stack Empty             */,
            NOT_ENOUGH_ARG                          = 22                              /*!<Not Enough Macro Function Arguments   */,
            DIVIDE_BY_ZERO                          = 23                              /*!<Divide By Zero                        */,
            BAD_CONSTANT                            = 24                              /*!<Bad Macro Constant                    */,
            NO_VALID_MACRO                          = 25                              /*!<Macro Was Not Downloaded              */,
            CAN_NOT_FIND_LABEL                      = 26                              /*!<Can Not Find Macro Label              */,
            BAD_NUMERIC_FIELD                       = 27                              /*!<Bad Numeric Field                     */,
            CLAUSE_TOO_LONG                         = 28                              /*!<Too Long Macro Line                   */,
            MACRO_END                               = 29                              /*!<End Of Macro Code Reached             */,
            MACRO_POINTER                           = 30                              /*!<Macro Improper Pointer Value          */,
            TARGET_ADDRESS                          = 31                              /*!<Macro Improper Target Address Value   */,
            TOO_LONG_LABEL                          = 32                              /*!<Too Long Macro Line Label             */,
            PARAM_NOT_ALLOWED                       = 33                              /*!<Param. Not Allowed For Specific Unit  */,
            PARAM_OUT_OF_RANGE                      = 34                              /*!<Param. Out Of Range For Specific Unit */,
            STATE_NUMBER_RANGE                      = 35                              /*!<Port Number Is Out Of Range           */,
            CAN_BAD_SPECIAL                         = 36                              /*!<Special Code Unknown By This Node     */,
            CAN_REMOTE_TIMEOUT                      = 37                              /*!<CAN Remote Node Ack Failure           */,
            PARAM_EXPECTED                          = 38                              /*!<Value to set is missing               */,
            BAD_PARAM_TYPE                          = 39                              /*!<Wrong type of value to set            */,
            BAD_PARAM_LENGTH                        = 40                              /*!<Wrong length of value to set          */,
            CAN_NOT_ACTIVE                          = 41                              /*!<CAN bus not active                    */,
            BAD_ARGUMENT                            = 42                              /*!<Invalid argument                      */,
            CAPTURE_DISABLED                        = 43                              /*!<Capture is disabled                   */,
            BAD_PARAM_SYNTAX                        = 44                              /*!<Parameter syntax error                */,
            ARRAY_PARAM                             = 45                              /*!<Array parameter not handled           */,
            DOWNLOAD_OVERFLOW                       = 46                              /*!<Download overflow not handled         */,
            NEEDS_MOTOR_ON                          = 47                              /*!<Command requires motor ON             */,
            NEEDS_MOTOR_OFF                         = 48                              /*!<Command requires Motor OFF            */,
            NEEDS_MOTION_ON                         = 49                              /*!<Command requires Motion ON            */,
            NEEDS_MOTION_OFF                        = 50                              /*!<Command requires Motion OFF           */,
            MACRO_NOT_INITIALIZED                   = 51                              /*!<Macro is not initialized               */,
            NEEDS_COMMUNICATION                     = 52                              /*!<Problem in communication with control. */,
            SW_LIMIT_ERROR                          = 53                              /*!<Software Limit was exceeded.           */,
            AXIS_NOT_SUPPORTED                      = 54                              /*!<Axis not supported by controller       */,
            UNSUPPORTED_MODE                        = 55                              /*!<Not sup. in selected MOTION_MODE       */,
            EC_UNSUPPORTED_DRIVER                   = 56                              /*!<EtherCAT driver not supported          */,
            PG_ERR_MODE_PARAM_NOT_VALID             = 60                              /*!<MODE PARAMETER IS NOT VALID            */,
            PG_ERR_PULSE_MODE_PARAM_NOT_VALID       = 61                              /*!<PULSE MODE PARAMETER IS NOT VALID      */,
            PG_ERR_PULSE_WIDTH_PARAM_NOT_VALID      = 62                              /*!<PULSE WIDTH PARAMETER IS NOT VALID     */,
            PG_ERR_PULSE_POL_PARAM_NOT_VALID        = 63                              /*!<PULSE POLARITY PARAMETER IS NOT VALID  */,
            PG_ERR_PD_PARAM_NOT_VALID               = 64                              /*!<PD PARAMETER IS NOT VALID              */,
            PG_ERR_PS_PE_PARAM_NOT_VALID            = 65                              /*!<PS/PE PARAMETERS ARE NOT VALID         */,
            QW_AXIS_OUT_OF_RANGE                    = 70                              /*!<Bad Axis value for QW command          */,
            QW_CODE_OUT_OF_RANGE                    = 71                              /*!<Bad code value for QW command          */,
            QW_BIT_OUT_OF_RANGE                     = 72                              /*!<Bit can be only 0,1,2                  */,
            QW_LOGIC_OUT_OF_RANGE                   = 73                              /*!<Logic can be only 0 or 1               */,
            QW_INTERNAL                             = 74                              /*!<Internal error in programming CIO      */,
            HW_INIT_ERROR                           = 97                              /*!<Controller FPGA error                  */,
            FLASH_ERASE                             = 98                              /*!<Controller Flash Error                 */,
            FLASH_VOLTAGE                           = 99                              /*!<Controller Flash Error                 */,
            FLASH_ACK_TIMEOUT                       = 100                             /*!<Controller Flash Error                 */,
            FLASH_SUSPEND                           = 101                             /*!<Controller Flash Error                 */,
            FLASH_WRITE                             = 102                             /*!<Controller Flash Error                 */,
        };

        enum EEndOfMotionReason
        {
            StillActive = 0,
            Normal = 1,
            ForwardLimitSwitch = 2,
            ReverseLimitSwitch = 3,
            HighSoftLimit = 4,
            LowSoftLimit = 5,
            MotorDisabled = 6,
            UserCommand = 7,
            UserMotorOff = 8
        };

        enum EMotorFaultReason
        {
            NoFault = 0,
            DriverFault = 1,
            AbortInput = 2,
            PositionError = 3,
            MotorStuck = 4,
            EncoderQuadError = 5,
            EncoderDisconnected = 6
        };

        public enum EParamAxis
        {
            X,
            Y,
            Z
        };

        #region Fields
        //External interface
        private Dictionary<string, double>[] m_AxisValues; //Store these for public access
        private int[] m_aiSetPointReachedCount;
        private FlexDCSettings m_Settings;
        private readonly object m_TimerLock = new object();
        private ParameterCollection.EditableParameterCollection m_Parameters;

        //Trigger settings
        private ETriggerMode m_eTriggerMode;
        private double m_dTriggerStart;
        private double m_dTriggerEnd;
        private double m_dTriggerStep;

        //Internal state
        private readonly object m_commsLock = new object();
        private SCServerExeInterface m_SC = null;
        private bool m_bInitialised = false;
        private bool m_bIsConnected = false; //This is not valid if m_bInitialised == false
        private int m_idXY = -1; // The id of the X and Y controller, or -1 if not present or connected
        private int m_idZ = -1;  // The id of the Z controller, or -1 if not present or connected
        private static int nDevID = 1;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public FlexDC()
        {
            var settings = new FlexDCSettings
            {
                IPAddressXY = IPAddress.Parse("192.168.10.11"),
                IPAddressZ = IPAddress.Parse("192.168.10.12"),
                Speed = 0.005                
            };
            Settings = settings;

            //Set up a new empty Parameter collection
            m_Parameters = new ParameterCollection.EditableParameterCollection();

            //One axis parameter per axis
            EParamAxis[] axisIndexArray = (EParamAxis[]) Enum.GetValues(typeof (EParamAxis));

            m_AxisValues = new Dictionary<string, double>[axisIndexArray.Length];
            // Axes are added in EParamAxis order, and each dictionary is stored at its enum index.
            // The timer and the set-point handlers depend on that order.
            foreach (EParamAxis axis in axisIndexArray)
            {
                //Create a new axis parameter with three readonly values (position, speed and error)
                var axisValueDictionary = new Dictionary<string, double>();
                m_AxisValues[(int) axis] = axisValueDictionary;
                axisValueDictionary.Add("Position", 0);
                axisValueDictionary.Add("Speed", 0);
                axisValueDictionary.Add("Error", 0);

                //Define axis min and max values
                AxisParameter newAxis = new AxisParameter((axis) + " axis",
                                                          "m",
                                                          -0.1, 0.1,
                                                          axisValueDictionary)
                                            {
                                                SetPoint = 0
                                            };

                //Add to the collection
                m_Parameters.Add(newAxis);
                newAxis.SetPointChanged += axis_SetPointChanged;
                newAxis.ValidatingSetPoint += axis_ValidatingSetPoint;
            }
            
            m_aiSetPointReachedCount = new int[axisIndexArray.Length];
        }

        protected Dictionary<string, double>[] AxisValues
        {
            get { return m_AxisValues; }
        }

        #endregion Constructors

        #region IDevice
        /// <summary>
        /// Get a descriptive name of the device.
        /// </summary>
        public string Name
        {
            get { return "VersaSCAN Motion Controller"; }
        }

        /// <summary>
        /// Get a description of the device.
        /// </summary>
        public string Description
        {
            get { return "Controls a 3 axis positioning system using 2 Motion Controller"; }
        }

        /// <summary>
        /// The settings that are used by this device. Cast to the correct type.
        /// </summary>
        public Object Settings
        {
            get { return m_Settings; }
            // The handler is detached from the old settings before the new ones are attached. A
            // value that is not FlexDCSettings throws InvalidCastException.
            private set
            {
                if (m_Settings != null)
                {
                    m_Settings.SettingChanged -= Settings_SettingChanged;                   
                }

                if (value != null)
                {
                    ((DeviceInterface.Settings)value).SettingChanged += Settings_SettingChanged;
                }

                m_Settings = (FlexDCSettings)value;
            }
        }

        /// <summary>
        /// String representing the serialised Positioner settings
        /// </summary>
        public string SerialisedSettings
        {
            get
            {
                if (m_Settings == null)
                {
                    return "";
                }
                return DeviceInterface.Settings.Serialize(m_Settings);
            }

            set
            {
                // An empty string clears the settings, matching the getter, which returns "" when
                // there are none.
                if (string.IsNullOrEmpty(value))
                {
                    Settings = null;
                    return;
                }
                Settings = (FlexDCSettings)DeviceInterface.Settings.Deserialize(typeof(FlexDCSettings), value);
            }
        }
        #endregion IDevice

        #region IPositioner

        /// <summary>
        /// Get the parameters (settings) for the positioner.
        /// Note: Parameters are specialised Settings, so are tracked separately. See Settings for more detail.
        /// </summary>
        public ParameterCollection Parameters
        {
            get
            {
                if (m_Parameters == null)
                {
                    return null;
                }
                return m_Parameters.ReadOnlyCollection;
            }
        }

        /// <summary>
        /// Connect to the scanning head
        /// </summary>
        public void Connect()
        {
            // The COM server object is created once and reused across later Connect calls.
            if (m_SC == null)
            {
                m_SC = new SCServerExeInterfaceClass();
            }
            try
            {
                lock (m_commsLock)
                {
                    // OpenDevice either yields an id or throws, so after this block both ids are
                    // set. The controllers are checked only when both opened.
                    EnumerateDevices();
                    OpenDevice(m_Settings.IPAddressXY, out m_idXY);
                    OpenDevice(m_Settings.IPAddressZ, out m_idZ);

                    InitialiseControllers();
                }
                // The timer starts only after the controllers are initialised and the lock is
                // released.
                StartTimer();
                // Set last, so the finally block disconnects after any failure in the steps above,
                // closing whichever controller was already opened.
                m_bIsConnected = true;
            }
            finally
            {
                if (!m_bIsConnected)
                {
                    //Tidy up if not completely successful
                    Disconnect();
                }
            }
        }

        /// <summary>
        /// Initialise controllers
        /// </summary>
        private void InitialiseControllers()
        {
            // While this is false, Settings_SettingChanged ignores changes. Reading the
            // electrometer, laser and piezo states back into the settings below therefore does not
            // write them to the outputs.
            m_bInitialised = false;

            lock (m_commsLock)
            {
                if (m_idXY != -1)
                {
                    try
                    {
                        // The macro is checked, and if needed replaced, before the identity is
                        // read. The identity comes from PA element CONTROLLER_ID_INDEX on macro X
                        // (array code 5 is EFlexDcArrays.PA).
                        if (!VerifyMacro(m_idXY))
                        {
                            Console.WriteLine("XY Macro program needs updating");
                            UpdateMacro(m_idXY);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new DeviceErrorException("Failed to update program in the X-Y controller", ex);
                    }


                    // A controller that reports the other controller's id gets a settings message
                    // rather than the generic one.
                    var controllerIdent = m_SC.get_ArrayElement((short)m_idXY, (short)88, (short)5, (short)99);
                    if (controllerIdent != CONTROLLER_ID_XY)
                    {
                        if (controllerIdent == CONTROLLER_ID_Z)
                        {
                            throw new DeviceUserMsgException(string.Format("The controller at 'IP Address X-Y' is a Z Controller. Please check the settings."));
                        }
                        else
                        {
                            throw new DeviceUserMsgException(string.Format("The controller at 'IP Address X-Y' could not be identified. Please contact Technical Support."));
                        }
                    }
                }

                if (m_idZ != -1)
                {
                    try
                    {
                        if (!VerifyMacro(m_idZ))
                        {
                            Console.WriteLine("Z Macro program needs updating");
                            UpdateMacro(m_idZ);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new DeviceErrorException("Failed to update program in the Z controller", ex);
                    }
                    
                    var controllerIdent = m_SC.get_ArrayElement((short)m_idZ, (short)88, (short)5, (short)99);
                    if (controllerIdent != CONTROLLER_ID_Z)
                    {
                        if (controllerIdent == CONTROLLER_ID_XY)
                        {
                            throw new DeviceUserMsgException(string.Format("The controller at 'IP Address Z' is an X-Y Controller. Please check the settings."));
                        }
                        else
                        {
                            throw new DeviceUserMsgException(string.Format("The controller at 'IP Address Z' could not be identified. Please contact Technical Support."));
                        }
                    }
                }


                //Initialise settings from the boards - these will only be actually set on the controllers if they differ from the ones already present.
                //This ensures that subclasses of FlexDc that allow for different electrometer options will work as they should, and can save their settings
                m_Settings.ElectrometerModel = GetElectrometerModel();
                m_Settings.ElectrometerGain = GetElectrometerGain();
                m_Settings.LaserEnabled = GetLaserEnabled();
                m_Settings.PiezoEnabled = GetPiezoEnabled();
            }
            m_bInitialised = true;
        }

        /// <summary>
        /// Update the embedded macro program on the controller
        /// </summary>
        private void UpdateMacro(int controllerId)
        {
            var macro = GetMacro();

            //Write the macro to a temporary file since the SCServerExeInterface only works with files
            var tempFilename = Path.GetTempFileName();
            File.WriteAllBytes(tempFilename, macro);

            try
            {
                Console.WriteLine("UpdateMacro: Stop movement and macros");
                // Both macros and motion on this controller are stopped before the download replaces
                // the program.
                m_SC.ProgramKill((short)controllerId, 66);  //ASCII code for B (Both axes)

                Console.WriteLine("UpdateMacro: Program Download");
                m_SC.ProgramDownloadDat((short)controllerId, tempFilename);

                Console.WriteLine("UpdateMacro: Program Initialize");
                // #AUTOEX is run before SaveFlashParameters, so the saved parameters include its
                // effects.
                m_SC.ProgramExecute((short)controllerId, 88, "#AUTOEX"); //Run the macro preamble

                Console.WriteLine("UpdateMacro: Save to Flash");
                m_SC.SaveFlashParameters((short)controllerId, 88); //Save current settings
            }
            finally
            {
                File.Delete(tempFilename);
            }

            Console.WriteLine("UpdateMacro: Complete");
        }

        private bool VerifyMacro(int controllerId)
        {
            var okay = false;

            // The controller's current program listing is fetched with the XQV command.
            var currentMacro = m_SC.SendStringToController((short)controllerId, "XQV\r"); //Get macro

            //Take 3 key lines from the expected macro
            var macro = new MemoryStream(GetMacro());
            var reader = new StreamReader(macro, Encoding.ASCII);
            var check1 = "";
            var check2 = "";
            var check3 = "";

            var loopCount = 0;
            var foundAll = false;
            while (!foundAll && !reader.EndOfStream)
            {
                var line = reader.ReadLine();
                loopCount++;
                switch (loopCount)
                {
                    case 7:
                        check1 = line;
                        break;

                    case 8:
                        check2 = line;
                        break;

                    case 9:
                        check3 = line;
                        foundAll = true;
                        break;
                }
            }

            reader.Close();

            // A macro with fewer than 9 lines, or with any of those lines empty, never verifies,
            // so it is downloaded on every connect.
            if (!string.IsNullOrEmpty(check1) && !string.IsNullOrEmpty(check2) && !string.IsNullOrEmpty(check3))
            {
                //Search the current macro for these lines
                if (currentMacro.Contains(check1) && currentMacro.Contains(check2) && currentMacro.Contains(check3))
                {
                    okay = true;
                }
            }
            return okay;
        }

        private byte[] GetMacro()
        {
            //See if there is a macro in the same folder as the DLL to aid calibration and deployment
            var assembly = Assembly.GetExecutingAssembly();
            var assemblyFilename = assembly.Location;
            var datFilename = Path.ChangeExtension(assemblyFilename, ".dat");

            byte[] macro;
            // A .dat file with the same base name as this assembly overrides the embedded
            // resource. VerifyMacro and UpdateMacro both use it, so both compare and download the
            // same bytes.
            if (File.Exists(datFilename))
            {
                macro = File.ReadAllBytes(datFilename);
            }
            else
            {
                macro = Resources.Cyrivik_Scan;
            }
            return macro;
        }

        /// <summary>
        /// Enumerate devices
        /// </summary>
        private void EnumerateDevices()
        {
            int nDevFindID = -1;
            int nDevIDFound = -1;
            m_SC.GetFirstConnectedDeviceId(ref nDevFindID, out nDevIDFound);
            // The ids found here are only logged and are not used to open devices.
            while (nDevFindID != -1)
            {
                Console.WriteLine("Device ID: " + nDevIDFound);
                m_SC.GetNextConnectedDeviceId(ref nDevFindID, out nDevIDFound);
            }
        }

        /// <summary>
        /// Open a device at the given IP address
        /// </summary>
        private void OpenDevice(IPAddress ipAddress, out int id)
        {
            var ipAddressBytes = ipAddress.GetAddressBytes();
            // Packs the octets with the first octet in the lowest byte. Example: bytes {1, 2, 3,
            // 4} give 0x04030201. The shifts are done in int, so a last octet of 128 or more makes
            // the value negative.
            var longIPAddress = (ipAddressBytes[3] << 24) + (ipAddressBytes[2] << 16) + (ipAddressBytes[1] << 8) + ipAddressBytes[0];

            const short connectUserSelectedDll = 55;
            const short interfaceEthernet = 22;
            const Int32 ipAddressOffset = 0;
            const short deviceId = 0;

            // A returned id of -1 is taken as "no existing connection for this address". Any other
            // value is used as the controller id.
            id = m_SC.get_IsConnectedEx(connectUserSelectedDll, interfaceEthernet, deviceId, TCP_PORT, 0, longIPAddress, ipAddressOffset, 0);
            if (id == -1)
            {
                //There is no connect string for this device => Try to detect it
                var pingSender = new Ping();
                // The device is opened only if it answers a ping within 2000 ms. Otherwise the
                // ping status is shown to the user in the thrown message.
                var reply = pingSender.Send(ipAddress, 2000);
                if (reply.Status == IPStatus.Success)
                {
                    //Open the device, (but this is not necessarily the correct address)
                    id = nDevID++;
                    m_SC.OpenDeviceEx((short)id, connectUserSelectedDll, interfaceEthernet, (short)deviceId, (short)TCP_PORT, (short)0, longIPAddress, ipAddressOffset, (short)deviceId, 0);
                }
                else
                {
                    throw new DeviceUserMsgException(string.Format("Failed to connect to Positioner at address '{0}'\nError: {1}", ipAddress, reply.Status));
                }
            }
        }

        /// <summary>
        /// Disconnect from the device
        /// </summary>
        public void Disconnect()
        {
            // The timer is stopped before the comms lock is taken.
            StopTimer();

            lock (m_commsLock)
            {
                // When m_SC is null, only the timer and the connected flag are affected. Closed
                // ids are reset to -1 so later calls skip them.
                if (m_SC != null)
                {
                    if (m_idXY != -1)
                    {
                        m_SC.CloseDevice((short)m_idXY);
                        m_idXY = -1;
                    }
                    if (m_idZ != -1)
                    {
                        m_SC.CloseDevice((short)m_idZ);
                        m_idZ = -1;
                    }
                }
            }

            m_bIsConnected = false;
        }

        /// <summary>
        /// Get whether or not the positioner is connected
        /// </summary>
        public bool IsConnected
        {
            get { return m_bIsConnected; }
        }

        /// <summary>
        /// Event raised when new axis values are available
        /// </summary>
        public event EventHandler NewValues;

        protected void OnNewValues(EventArgs e)
        {
            if (NewValues != null)
            {
                NewValues(this, e);
            }
        }

        /// <summary>
        /// Event raised when the set point has been reached on any axis.
        /// Note that no attempt is made to check that the full setpoint values have been reached - as this is not possible if constant inputs of unknown values are present.
        /// Only the "Moving" state of the axis is checked.
        ///  </summary>
        public event EventHandler SetPointReached;

        protected void OnSetPointReached(EventArgs e)
        {
            if (SetPointReached != null)
            {
                SetPointReached(this, e);
            }
        }

        /// <summary>
        /// Gets or sets the current trigger mode for the positioner
        /// </summary>
        public ETriggerMode TriggerMode
        {
            get { return m_eTriggerMode; }
            set { m_eTriggerMode = value; }
        }


        /// <summary>
        /// Gets or sets the current trigger start value for the positioner
        /// </summary>
        public double TriggerStart
        {
            get { return m_dTriggerStart; }
            set { m_dTriggerStart = value; }
        }

        /// <summary>
        /// Gets or sets the current trigger end value for the positioner
        /// </summary>
        public double TriggerEnd
        {
            get { return m_dTriggerEnd; }
            set { m_dTriggerEnd = value; }
        }

        /// <summary>
        /// Gets or sets the current trigger step value for the positioner
        /// </summary>
        public double TriggerStep
        {
            get { return m_dTriggerStep; }
            set { m_dTriggerStep = value; }
        }
        
        /// <summary>
        /// Gets the total number of triggers given the current settings
        /// </summary>
        public int TriggerCount
        {
            get
            {
                var nStart = ToCounts(m_dTriggerStart);
                var nEnd = ToCounts(m_dTriggerEnd);
                var nStep = Math.Abs(ToCounts(m_dTriggerStep));

                // Integer division counts only whole steps, and the start point is included.
                // Example: start 0, end 0.001 m (20,000 counts), step 0.0001 m (2,000 counts)
                // gives 1 + 10 = 11. A step that rounds to 0 counts throws DivideByZeroException.
                return 1 + Math.Abs(nEnd - nStart) / nStep;
            }
        }
        
        #endregion IPositioner

        #region Internal State Readback
                
        private Timer m_commsTimer;

        protected void StartTimer()
        {
            // First tick after 1 ms, then every 100 ms.
            m_commsTimer = new Timer(TimerTick, null, 1, 100);
        }

        protected void StopTimer()
        {
            if (m_commsTimer != null)
            {
                m_commsTimer.Dispose();
                m_commsTimer = null;
            }
        }

        private int m_nTickCounter;

        /// <summary>
        /// Responds to the timer tick: reads the axis states and raises the new value events.
        /// </summary>
        /// <param name="stateInfo">
        /// System parameter.  Not used.
        /// </param>
        protected void TimerTick(Object stateInfo)
        {
            // If the previous tick is still running, this tick is skipped entirely and
            // m_nTickCounter is not advanced.
            if (Monitor.TryEnter(m_TimerLock))
            {

                try
                {
                    var axisIndexArray = (EParamAxis[])Enum.GetValues(typeof(EParamAxis));
                    var setPointHasBeenReached = false;
                    AxisStatus[] axisStatusArray;
                    lock (m_commsLock)
                    {
                        //Get the position and motion status
                        axisStatusArray = new AxisStatus[m_Parameters.Count];
                        foreach (EParamAxis axis in axisIndexArray)
                        {
                            axisStatusArray[(int)axis] = GetAxisStatus(axis);
                        }

                        //For each axis store the new readings
                        foreach (EParamAxis axis in axisIndexArray)
                        {
                            var index = (int)axis;
                            var axisParam =
                                m_Parameters[index] as AxisParameter;

                            // The value dictionaries are shared with the AxisParameter objects, so
                            // they are updated under that parameter's lock.
                            lock (axisParam)
                            {
                                m_AxisValues[index]["Position"] = FromCounts(axisStatusArray[index].Position);
                                m_AxisValues[index]["Speed"] = FromCounts(axisStatusArray[index].Speed);
                                m_AxisValues[index]["Error"] = FromCounts(axisStatusArray[index].Error);
                                axisParam.ErrorMessage = axisStatusArray[index].ErrorMessage;


                                //Check if the setPoint has been reached
                                if (!axisParam.IsAtSetPoint)
                                {
                                    if (axisStatusArray[index].Stopped)
                                    {
                                        axisParam.SetPointHasNowBeenReached();
                                        setPointHasBeenReached = true;
                                    }
                                }
                            }
                        }
                    }
                    // Events are raised after m_commsLock is released.
                    OnNewValues(EventArgs.Empty);

                    if (setPointHasBeenReached)
                    {
                        OnSetPointReached(EventArgs.Empty);
                    }

                    // With STATUS_CHECK_PERIOD 10 and a 100 ms period, the electrometer model is
                    // re-read about once a second. The first completed tick (counter 0) always
                    // checks.
                    if (m_nTickCounter % STATUS_CHECK_PERIOD == 0)
                    {
                        CheckStatus();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Positioner TimerTick() exception: {0}",
                                      ex.Message);
                    Console.WriteLine("Positioner TimerTick() Disconnecting");
                    OnDeviceErrorOccurred(ex);

                    // Any failure in a tick is reported through DeviceErrorOccurred and then ends
                    // the connection, which also disposes this timer.
                    Disconnect();

                }
                finally
                {
                    Monitor.Exit(m_TimerLock);
                    m_nTickCounter++;
                }
            }
        }

        private void CheckStatus()
        {
            m_Settings.ElectrometerModel = GetElectrometerModel();
        }

        /// <summary>
        /// Z is axis 'X' on the Z controller. An unopened controller gives an id of −1.
        /// </summary>
        private void GetControllerAndAxis(EParamAxis axis, out short controllerID, out short axisID )
        {
            switch (axis)
            {
                case EParamAxis.X:                    
                    controllerID = (short)m_idXY;
                    axisID = AXIS_1;
                    break;
                case EParamAxis.Y:
                    controllerID = (short)m_idXY;
                    axisID = AXIS_2;
                    break;
                case EParamAxis.Z:
                    controllerID = (short)m_idZ;
                    axisID = AXIS_1;
                    break;
                default:
                    throw new ArgumentException("Invalid Axis");
            }
        }

        struct AxisStatus
        {
            public int Position;
            public int Speed;
            public int Error;
            public bool Stopped;
            public string ErrorMessage;
        }

        /// <summary>
        /// Returns raw counts. Stopped becomes true only after the motor-on bit has read clear on 5
        /// consecutive calls.
        /// </summary>
        private AxisStatus GetAxisStatus(EParamAxis axis)
        {
            var result = new AxisStatus();
            short controllerID;
            short axisID;
            GetControllerAndAxis(axis, out controllerID, out axisID);

            if (controllerID != -1)
            {
                result.Position = m_SC.get_Position((short)controllerID, axisID);
                result.Speed = m_SC.get_Velocity((short)controllerID, axisID);
                result.Error = m_SC.get_PositionError((short)controllerID, axisID);
                result.Stopped = false;
                result.ErrorMessage = "";

                const Int32 mskMDON = 0x01; /*User Program Motor on>              */
                // Bit 0 of the motion status is the only bit tested. While it is set, the
                // consecutive counter is reset.
                if ((m_SC.get_MotionStatus((short)controllerID, axisID) & mskMDON) == 0)
                {
                    m_aiSetPointReachedCount[(int) axis]++;

                    // At one call per 100 ms tick, this means about 500 ms of continuous stop. The
                    // counter keeps rising afterwards, so Stopped stays true until a new set point
                    // resets it.
                    if (m_aiSetPointReachedCount[(int) axis] >= 5)
                    {
                        // Can't reach the set point because of a soft limit or some other situation which is causing the motor to stop
                        result.Stopped = true;

                        // Find if a motor error has occurred
                        var nProgramRTE = (EErrorCodes)m_SC.get_ProgramRTE((short)controllerID, MACRO_1);

                        // A macro runtime error on macro X takes precedence over the end-of-motion
                        // reason. The program pointer is appended for the address.
                        if (nProgramRTE != EErrorCodes.OK)
                        {
                            result.ErrorMessage = "Macro Error: " + GetErrorMessage(nProgramRTE);
                            Int32 nProgramPointer = m_SC.get_ProgramPointer((short)controllerID, MACRO_1);
                            result.ErrorMessage += string.Format(" at address {0}", nProgramPointer); // for troubleshooting legacy code
                        }
                        else
                        {
                            var eEomReason = (EEndOfMotionReason)m_SC.get_EndMotionReason((short)controllerID, axisID);

                            result.ErrorMessage = GetErrorMessage(eEomReason);
                            // For MotorDisabled, the motor fault text replaces the end-of-motion
                            // text.
                            if (eEomReason == EEndOfMotionReason.MotorDisabled)
                            {
                                var eMotorFaultReason = (EMotorFaultReason)m_SC.get_MotorFault((short)controllerID, axisID);
                                result.ErrorMessage = GetErrorMessage(eMotorFaultReason);
                            }
                        }
                    }
                }
                else
                {
                    // The axis is moving - the axis has not finished moving
                    m_aiSetPointReachedCount[(int) axis] = 0;
                }
            }
            else
            {
                // A missing controller reports zeros and Stopped, so a set-point change on that
                // axis is reported as reached on the next tick.
                result.Position = 0;
                result.Speed = 0;
                result.Error = 0;
                result.Stopped = true;
                result.ErrorMessage = "";
            }
            return result;
            
        }

        private static string GetErrorMessage(EEndOfMotionReason eEomReason)
        {
            var sMessage = "";
            switch (eEomReason)
            {
                case EEndOfMotionReason.ForwardLimitSwitch:
                    sMessage = "Forward limit switch activated.";
                    break;
                case EEndOfMotionReason.ReverseLimitSwitch:
                    sMessage = "Reverse limit switch activated.";
                    break;
                case EEndOfMotionReason.HighSoftLimit:
                    sMessage = "High soft limit exceeded.";
                    break;
                case EEndOfMotionReason.LowSoftLimit:
                    sMessage = "Low soft limit exceeded.";
                    break;
                case EEndOfMotionReason.MotorDisabled:
                    sMessage = "Motor disabled.";
                    break;
                case EEndOfMotionReason.StillActive:
                case EEndOfMotionReason.Normal:
                case EEndOfMotionReason.UserCommand:
                case EEndOfMotionReason.UserMotorOff:
                    break;
            }

            return sMessage;
        }

        /// <summary>
        /// Fault codes not listed here yield just "Motor fault", and NoFault yields an empty
        /// string.
        /// </summary>
        private static string GetErrorMessage(EMotorFaultReason eMotorFaultReason)
        {
            var sMessage = "Motor fault";
            switch (eMotorFaultReason)
            {
                case EMotorFaultReason.NoFault:
                    sMessage = "";
                    break;
                case EMotorFaultReason.DriverFault:
                    sMessage += ": Driver.";
                    break;
                case EMotorFaultReason.AbortInput:
                    sMessage += ": Emergency Stop activated.";
                    break;
                case EMotorFaultReason.PositionError:
                    sMessage += ": The position error is too large.";
                    break;
                case EMotorFaultReason.MotorStuck:
                    sMessage += ": Motor is stuck.";
                    break;
                case EMotorFaultReason.EncoderQuadError:
                    sMessage += ": Encoder fault";
                    break;
                case EMotorFaultReason.EncoderDisconnected:
                    sMessage += ": Encoder is disconnected.";
                    break;
            }

            return sMessage;
        }

        private static string GetErrorMessage(EErrorCodes eErrorCode)
        {
            var sMessage = "";
            switch (eErrorCode)
            {
                case EErrorCodes.OK:
                    sMessage = "";
                    break;
                case EErrorCodes.SW_LIMIT_ERROR:
                    sMessage = "The position coordinate is outside the valid range.";
                    break;
                default:
                    // Codes not defined in EErrorCodes print as their number.
                    sMessage = eErrorCode.ToString();
                    break;
            }

            return sMessage;
        }               

        void Settings_SettingChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!m_bInitialised) return;

            // Only these three properties drive hardware outputs directly. Speed is read each time
            // a move or homing starts.
            switch (e.PropertyName)
            {
                case nameof(FlexDCSettings.ElectrometerGain):
                    SetElectrometerGain(m_Settings.ElectrometerGain);
                    break;

                case nameof(FlexDCSettings.LaserEnabled):
                    SetLaserEnabled(m_Settings.LaserEnabled);
                    break;

                case nameof(FlexDCSettings.PiezoEnabled):
                    SetPiezoEnabled(m_Settings.PiezoEnabled);
                    break;
            }
        }

        void axis_ValidatingSetPoint(object sender, Parameter.ValidatingSetPointEventArgs e)
        {
            var axis = sender as Parameter;
            // The parameter's position in the collection is cast to EParamAxis, which relies on
            // the constructor's order.
            var axisIndex = (EParamAxis) m_Parameters.IndexOf(axis);

            lock (m_commsLock)
            {
                //Reset the value - to be on the safe side
                m_aiSetPointReachedCount[(int) axisIndex] = 0;
            }

        }

        /// <summary>
        /// Sets the new set point on the axis and runs the #MOVE macro for that axis
        /// </summary>
        void axis_SetPointChanged(object sender, EventArgs e)
        {
            var axis = sender as Parameter;
            short controllerId;
            short axisID;
            var axisIndex = (EParamAxis) m_Parameters.IndexOf(axis);
            GetControllerAndAxis(axisIndex, out controllerId, out axisID);

            if (controllerId != -1)
            {
                lock (m_commsLock)
                {
                    // Speed and target position are written before the #MOVE macro is started, so
                    // the macro runs with them.
                    m_SC.set_Speed((short)controllerId, axisID, ToCounts(m_Settings.Speed));
                    m_SC.set_AbsolutePosition((short)controllerId, axisID, ToCounts(axis.SetPoint));

                    // Triggers are configured only on X and Y moves. A Z move leaves the trigger
                    // configuration untouched.
                    if (axisIndex == EParamAxis.X || axisIndex == EParamAxis.Y)
                    {
                        SetupTriggering(axisIndex);
                    }

                    //Reset the value
                    m_aiSetPointReachedCount[(int) axisIndex] = 0;


                    var err = m_SC.LastError;

                    // Run the #MOVE macro
                    var program = string.Format("#MOVE_{0}", axisIndex);
                    // The macro runs on macro X of the axis's controller, for Y and Z as well. The
                    // name comes from the enum: #MOVE_X, #MOVE_Y or #MOVE_Z.
                    m_SC.ProgramExecute(controllerId, 88, program);                    
                }               
            }
        }

        /// <summary>
        /// Writes the trigger configuration for X or Y from the current TriggerMode, TriggerStart,
        /// TriggerEnd and TriggerStep. Changes to those properties take effect only when this runs,
        /// which happens on the next set-point change of that axis.
        /// </summary>
        private void SetupTriggering(EParamAxis axis)
        {
            //Setup triggering
            short nController;
            short nAxis;
            short nArrayTrigger = -1;
            GetControllerAndAxis(axis, out nController, out nAxis);
            // Z has no trigger index, so it returns without writing anything.
            switch (axis)
            {                
                case EParamAxis.X:
                    nArrayTrigger = TRIGGER_MODE_INDEX_X;
                    break;
                case EParamAxis.Y:
                    nArrayTrigger = TRIGGER_MODE_INDEX_Y;
                    break;
                default:
                    return;
            }

            // Since trigger mode is multiple and continuous, we need to calculate the step between trigger events based on user data
            switch (m_eTriggerMode)
            {
                // Only the PA flag (element 93 for X, 94 for Y, on macro X) is cleared; the PG
                // parameters are left as they were.
                case ETriggerMode.Off:
                    // TRIGGER OFF
                    m_SC.set_ArrayElement(nController, MACRO_1, (short)EFlexDcArrays.PA, nArrayTrigger, 0);  
                    break;

                case ETriggerMode.Regular:

                    // Set up triggering for this axis
                    var nStart = ToCounts(m_dTriggerStart);
                    var nEnd = ToCounts(m_dTriggerEnd);
                    var nStep = Math.Abs(ToCounts(m_dTriggerStep));

                    // A step under half a count (25 nm) rounds to 0. The exception leaves this
                    // method before the #MOVE macro is started.
                    if (nStep == 0)
                    {
                        throw new ArgumentException("TriggerStep is too small");
                    }

                    // Steps up to 32767 counts (short.MaxValue) are written directly as the PG
                    // distance. Larger steps are expanded into a list of absolute trigger
                    // positions in the AR array.
                    if (nStep <= 32767)
                    {
                        // The sign of the step follows the direction from start to end, so the
                        // step always points from start towards end.
                        if (nEnd < nStart)
                        {
                            // The step is signed by its direction
                            nStep *= -1;
                        }

                        // Using the "scanner position" trigger
                        m_SC.set_ArrayElement(nController,
                                              nAxis, (short) EFlexDcArrays.PG,
                                              (short) ETriggerParams.Mode, (int) 0);

                        // Regular Trigger: configure position intervals for triggering
                        m_SC.set_ArrayElement(nController,
                                              nAxis, (short) EFlexDcArrays.PG,
                                              (short) ETriggerParams.Distance, nStep);

                        // Range for triggering
                        m_SC.set_ArrayElement(nController,
                                              nAxis, (short) EFlexDcArrays.PG,
                                              (short) ETriggerParams.Start, nStart);

                        m_SC.set_ArrayElement(nController,
                                              nAxis, (short) EFlexDcArrays.PG,
                                              (short) ETriggerParams.End, nEnd);

                        // Trigger Pulse Width
                        m_SC.set_ArrayElement(nController,
                                              nAxis, (short) EFlexDcArrays.PG,
                                              (short) ETriggerParams.PulseWidth, (int) 1);

                        // Trigger Pulse Width Mode
                        m_SC.set_ArrayElement(nController,
                                              nAxis, (short) EFlexDcArrays.PG,
                                              (short) ETriggerParams.PulseWidthMode, (int) PULSE_WIDTH_MODE);

                        // Trigger Polarity
                        m_SC.set_ArrayElement(nController,
                                              nAxis, (short) EFlexDcArrays.PG,
                                              (short) ETriggerParams.Polarity, (int) 0);

                        // Only find out the trigger mode translation once!
                        m_SC.set_ArrayElement(nController, MACRO_1, (short) EFlexDcArrays.PA, nArrayTrigger, 1);

                    }
                    else
                    {
                        if (nEnd < nStart)
                        {
                            // The step is signed by its direction
                            nStep *= -1;
                        }

                        // (nEnd − nStart) and nStep share a sign, so the quotient is never
                        // negative. Example: start 0, end 1,000,000 counts, step 50,000 gives 21
                        // triggers at 0, 50,000 … 1,000,000. When start equals end there is one
                        // trigger.
                        int nNbTrig = 1 + (nEnd - nStart) / nStep;
                        int i = 0;

                        // X positions start at AR element 800 and Y positions at AR element 900,
                        // 100 elements apart.
                        int nElementIndexStart = axis == EParamAxis.Y ? 900 : 800;

                        var nValue = nStart;

                        for (var n = 0; n < nNbTrig; n++)
                        {
                            // Program the position for each trigger
                            m_SC.set_ArrayElement(nController, nAxis, 0, (short) (nElementIndexStart + i), nValue);
                            nValue += nStep;
                            i++;
                        }

                        // Program the number of position for triggering
                        m_SC.set_ArrayElement(nController,
                                              nAxis, (short) EFlexDcArrays.PG,
                                              (short) ETriggerParams.Mode, 2);
                        // In this mode Distance holds only the direction, +1 or −1, and Start and
                        // End hold AR element indices rather than positions. Example: 21 X
                        // triggers give Start 800 and End 820.
                        m_SC.set_ArrayElement(nController,
                                              nAxis, (short) EFlexDcArrays.PG,
                                              (short) ETriggerParams.Distance,
                                              System.Math.Sign(nStep));
                        m_SC.set_ArrayElement(nController,
                                              nAxis, (short) EFlexDcArrays.PG,
                                              (short) ETriggerParams.Start,
                                              nElementIndexStart);
                        m_SC.set_ArrayElement(nController,
                                              nAxis, (short) EFlexDcArrays.PG,
                                              (short) ETriggerParams.End,
                                              ((nElementIndexStart + nNbTrig - 1)));

                        // Program the pulse width
                        m_SC.set_ArrayElement(nController,
                                              nAxis, (short) EFlexDcArrays.PG,
                                              (short) ETriggerParams.PulseWidth, 1);

                        // Program the units of width in ms 
                        m_SC.set_ArrayElement(nController,
                                              nAxis, (short) EFlexDcArrays.PG,
                                              (short) ETriggerParams.PulseWidthMode, (short) PULSE_WIDTH_MODE);

                        // Program the polarity 0
                        m_SC.set_ArrayElement(nController,
                                              nAxis, (short) EFlexDcArrays.PG,
                                              (short) ETriggerParams.Polarity, 0);

                        // Only find out the trigger mode translation once!
                        m_SC.set_ArrayElement(nController, MACRO_1, (short) EFlexDcArrays.PA, nArrayTrigger, 1);

                    }

                    break;

                // Complex mode writes only the direction (±1), start and end counts, and sets the
                // PA flag to 2. Mode, pulse width and polarity are not written here.
                case ETriggerMode.Complex:
                    var nStart2 = ToCounts(m_dTriggerStart);
                    var nEnd2 = ToCounts(m_dTriggerEnd);
                    int nStep2 = 1;

                    if (nEnd2 < nStart2)
                    {
                        // The step is signed by its direction
                        nStep2 *= -1;
                    }

                    // nStep2 is +1 when start equals end.
                    m_SC.set_ArrayElement(nController,
                                          nAxis, (short)EFlexDcArrays.PG,
                                          (short)ETriggerParams.Distance, (int)nStep2);
                    m_SC.set_ArrayElement(nController,
                                          nAxis, (short)EFlexDcArrays.PG,
                                          (short)ETriggerParams.Start, nStart2);
                    m_SC.set_ArrayElement(nController,
                                          nAxis, (short)EFlexDcArrays.PG,
                                          (short)ETriggerParams.End, nEnd2);

                    // Only find out the trigger mode translation once!
                    m_SC.set_ArrayElement(nController, MACRO_1, (short)EFlexDcArrays.PA, nArrayTrigger, 2);
                    break;

                default:
                    throw new NotSupportedException("This trigger mode is not supported");

            }

        }
        
        #endregion Internal State Readback

        #region Helper Functions
        
        private void StopMotion(short nControllerID, short nAxis)
        {
            m_SC.Stop(nControllerID, nAxis);

            var bMoving = true;
            const Int32 mskMDON = 0x01; /*User Program Motor on>              */
            while (bMoving)
            {
                bMoving = ((m_SC.get_MotionStatus(nControllerID, nAxis) & mskMDON) != 0);
                System.Threading.Thread.Sleep(5);
            }
        }

        /// <summary>
        /// 20,000,000 counts per metre, so 1 count = 50 nm. Example: 0.005 m gives 100,000 counts,
        /// and the ±0.1 m axis range gives ±2,000,000 counts. Math.Round rounds halves to even, and
        /// the int cast limits values to about ±107 m.
        /// </summary>
        public static int ToCounts(double value)
        {
            return (int)Math.Round(value * COUNTS_PER_M);
        }

        public static double FromCounts(int value)
        {
            return ((double)value) / COUNTS_PER_M;
        }

        #endregion Helper Functions

        #region License Data

        /// <summary>
        /// Unpacks licence items into bytes. The low 30 bits of each item are read from bit 29 down
        /// to bit 0 and packed into bytes most significant bit first. With LICENSE_DATA_BITS = 464,
        /// this reads 15 full items plus 14 bits of the 16th and always yields 58 bytes. A null
        /// array gives an empty result.
        /// </summary>
        static Byte[] ConvertLicenseData(uint[] LicenceArray)
        {
            var result = new List<Byte>();
            if (LicenceArray != null)
            {
                var bitsDone = 0; 
                var itemIndex = 0;
                // An empty array throws IndexOutOfRangeException here, and fewer than 16 items
                // throws later in the loop. The loop reaches item index 15.
                var item = LicenceArray[0];

                var nBitCount = 0;
                var num = (uint)0;
                for (int i = 0; i < LICENSE_DATA_BITS; i++)
                {
                    // Get the next value?
                    if (bitsDone == BITS_PER_ITEM) 
                    {
                        // We've done the bits this item - get the next uint
                        itemIndex++;
                        bitsDone = 0;
                        item = LicenceArray[itemIndex];
                    }

                    // Shift the current value, and get this bit of it
                    num = num << 1;
                    nBitCount++;
                    // After each left shift, bit 29 holds the next bit to emit. Bits 30 and 31 of
                    // an item are never read.
                    if ((item & (1 << (BITS_PER_ITEM - 1))) != 0)
                    {
                        num |= 1;
                    }
                    item = item << 1;
                    bitsDone++;

                    // Have we got a byte yet?
                    if (nBitCount == 8)
                    {
                        result.Add((byte)(num));
                        nBitCount = 0;
                        num = 0;
                    }
                }

                // If we've only got half a byte
                if (nBitCount != 0)
                {
                    // Never reached with the current constants, because 464 is a whole number of
                    // bytes. A partial byte would be padded with zero bits on the right.
                    num = num << (8 - nBitCount);
                    result.Add((byte)num);
                }
            }

            return (result.ToArray());
        }

        /// <summary>
        /// Packs bytes into 30-bit items, reading each byte from bit 7 down to bit 0. It reads
        /// exactly 464 bits, so the input needs at least 58 bytes; fewer throws
        /// IndexOutOfRangeException and bytes past 58 are ignored. Example: a first byte of 0x80
        /// makes item 0 equal 0x20000000, which is bit 29.
        /// </summary>
        static UInt32[] ConvertLicenseData(byte[] LicenceArray)
        {
            var result = new List<UInt32>();
            if (LicenceArray != null)
            {
                //We convert it by reading out the bits in bytes as little endian (7,6,5..0,15,14...), and converting to big endian (29,28..0)
                var bitsDone = 0;
                var bitsDoneThisByte = 0;
                var item = LicenceArray[0];

                var nBitCount = 0;
                var num = (uint)0;
                for (int i = 0; i < LICENSE_DATA_BITS; i++)
                {
                    // Get the next value?
                    if (bitsDoneThisByte == 8)
                    {
                        // We've done the bits this byte - get the next byte
                        bitsDone ++;
                        bitsDoneThisByte = 0;
                        // bitsDone counts whole bytes consumed, so it serves as the byte index.
                        item = LicenceArray[bitsDone];
                    }

                    // Shift the current value, and get this bit of it
                    num = num << 1;
                    nBitCount++;
                    if ((item & (1 << (8 - 1))) != 0)
                    {
                        num |= 1;
                    }
                    item = (byte)(item << 1);
                    bitsDoneThisByte++;

                    // Have we got a full item yet?
                    if (nBitCount == BITS_PER_ITEM)
                    {
                        result.Add(num);
                        nBitCount = 0;
                        num = 0;
                    }
                }

                // If we've only got some of an int
                if (nBitCount != 0)
                {
                    // 464 = 15 × 30 + 14, so the last 14 bits are shifted left by 16 to start at
                    // bit 29, giving 16 items. Feeding that result to the uint[] overload returns
                    // the first 58 input bytes.
                    num = num << (BITS_PER_ITEM - nBitCount);
                    result.Add(num);
                }
            }

            return (result.ToArray());
        }

        #endregion License Data

        #region IDeviceController

        /// <summary>
        /// Returns true if homing has been done correctly, false otherwise.
        /// </summary>
        public bool IsHomingDone
        {
            get
            {

                // Comms errors give false. When neither controller is open, no flag is checked and
                // the result is true.
                var bHomingDone = true;

                try
                {
                    lock (m_commsLock)
                    {
                        if (m_idXY != -1)
                        {
                            // Check the homing flags of the X-Y controller
                            if (HOME_DONE != m_SC.get_ArrayElement((short)m_idXY, MACRO_1, (short)EFlexDcArrays.PA, HOME_DONE_INDEX_X))
                            {
                                bHomingDone = false;
                            }

                            if (HOME_DONE != m_SC.get_ArrayElement((short)m_idXY, MACRO_1, (short)EFlexDcArrays.PA, HOME_DONE_INDEX_Y))
                            {
                                bHomingDone = false;
                            }
                        }

                        if (m_idZ != -1)
                        {
                            if (HOME_DONE != m_SC.get_ArrayElement((short)m_idZ, MACRO_1, (short)EFlexDcArrays.PA, HOME_DONE_INDEX_Z))
                            {
                                bHomingDone = false;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("IsHomingDone error: {0}", ex.Message);
                    bHomingDone = false;
                }

                return bHomingDone;
            }

        }

        /// <summary>
        /// Does homing routine
        /// </summary>
        public void DoHoming()
        {
            try
            {

                // The per-macro timeout is 1000 × (2 + 0.1 / Speed) ms. Example: Speed 0.005 m/s
                // gives 1000 × 22 = 22,000 ms.
                lock (m_commsLock)
                {
                    // Routine timeout (typical homing should only take 5 seconds),
                    // based on homing axis speed settings
                    var nMilliseconds = (int) (1000 * (2.0 + 0.1/m_Settings.Speed));

                    // Home controllers
                    if (m_idZ != -1)
                    {
                        // Z is homed before X and Y move and is moved in only after them. Y is
                        // homed before X.
                        m_SC.set_Speed((short) m_idZ, AXIS_1, ToCounts(m_Settings.Speed));
                        RunMacroWithTimeout((short) m_idZ, AXIS_1, AXIS_1, "#HOME_Z", nMilliseconds);
                    }
                    if (m_idXY != -1)
                    {
                        m_SC.set_Speed((short) m_idXY, AXIS_1, ToCounts(m_Settings.Speed));
                        m_SC.set_Speed((short) m_idXY, AXIS_2, ToCounts(m_Settings.Speed));
                        RunMacroWithTimeout((short) m_idXY, AXIS_1, AXIS_2, "#HOME_Y", nMilliseconds);
                        RunMacroWithTimeout((short) m_idXY, AXIS_1, AXIS_1, "#HOME_X", nMilliseconds);

                        RunMacroWithTimeout((short) m_idXY, AXIS_1, AXIS_1, "#GO_IN_X", nMilliseconds);
                        RunMacroWithTimeout((short) m_idXY, AXIS_1, AXIS_2, "#GO_IN_Y", nMilliseconds);
                    }
                    if (m_idZ != -1)
                    {
                        RunMacroWithTimeout((short) m_idZ, AXIS_1, AXIS_1, "#GO_IN_Z", nMilliseconds);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DeviceUserMsgException(string.Format("Failed to perform homing routine:{0}{1}", Environment.NewLine, ex.Message), ex);
            }
        }

        /// <summary>
        /// Clears the macro's number stack and runs it, then waits for it to end. On timeout it
        /// halts the macro, clears the stack again, stops moveAxis and throws. A nonzero runtime
        /// error code after a normal end also throws.
        /// </summary>
        private void RunMacroWithTimeout(int controller, short macroAxis, short moveAxis, string macroName, int milliseconds)
        {
            m_SC.ProgramClearNumberStack((short)controller, macroAxis);
            m_SC.ProgramExecute((short)controller, macroAxis, macroName);
            if (!WaitForMacroToEnd(controller, macroAxis, milliseconds))
            {
                m_SC.ProgramHalt((short)controller, macroAxis);
                m_SC.ProgramClearNumberStack((short)controller, macroAxis);

                // moveAxis only selects which axis is stopped after a timeout.
                if (moveAxis == AXIS_1 || moveAxis == AXIS_2 || moveAxis == MACRO_BOTH)
                {
                    m_SC.Stop((short)controller, moveAxis);
                }

                throw new DeviceErrorException(string.Format("Macro '{0}' did not end", macroName));
            }

            var rte = m_SC.get_ProgramRTE((short)controller, macroAxis);
            if (rte != (int)EErrorCodes.OK)
            {
                throw new DeviceErrorException(string.Format("Macro '{0}' failed with error code '{1}'", macroName, rte));
            }
        }

        /// <summary>
        /// Polls QF elements 1 and 3 every 20 ms, using bit 0 for macro X and bit 1 for any other
        /// macro. It returns true when the QF[1] bit clears and false when the QF[3] bit is set or
        /// the time runs out. A limit of 0 or less waits without limit.
        /// </summary>
        private bool WaitForMacroToEnd(int controller, short macro, int milliseconds)
        {
            var success = false;

            //Go into a wait loop until the axis stops in this macro
            var sw = Stopwatch.StartNew();
            var idxMask = (macro == AXIS_1) ? 0x01 : 0x02;

            var exitLoop = false;

            while (!exitLoop)
            {
                var nPauseMask = m_SC.get_ArrayElement((short)controller, MACRO_1, (short)EFlexDcArrays.QF, 1);
                var nEndOfMacroMask = m_SC.get_ArrayElement((short)controller, MACRO_1, (short)EFlexDcArrays.QF, 3);
                // QF[1] is read before the timeout test, so at least one poll happens even with a
                // tiny limit.
                if ((nPauseMask & idxMask) == 0)
                {
                    success = true;
                    break;
                }

                // A stop has been requested
                if ((nEndOfMacroMask & idxMask) != 0)
                {
                    success = false;
                    break;
                }

                exitLoop = (milliseconds > 0) && (sw.ElapsedMilliseconds > milliseconds);

                System.Threading.Thread.Sleep(20);
            }

            return success;
        }

        #endregion IDeviceController

        #region Public functions

        /// <summary>
        /// Kills the macros on both controllers, waits 100 ms, then turns the motors off on both
        /// axes. The motors are left off afterwards.
        /// </summary>
        public void Halt()
        {
            try
            {
                // Stop the macro
                lock (m_commsLock)
                {
                    if (m_idZ != -1)
                    {
                        m_SC.ProgramKill((short)m_idZ, MACRO_BOTH);
                    }
                    if (m_idXY != -1)
                    {
                        m_SC.ProgramKill((short)m_idXY, MACRO_BOTH);
                    }
                    Thread.Sleep(100); // Need to make sure that commands further down don't get terminated by the above command!

                    if (m_idZ != -1)
                    {
                        m_SC.set_MotorOn((short)m_idZ, MACRO_BOTH, 0);
                    }
                    if (m_idXY != -1)
                    {
                        m_SC.set_MotorOn((short)m_idXY, MACRO_BOTH, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DeviceUserMsgException(string.Format("Failed to Halt motion:{0}{1}", Environment.NewLine, ex.Message), ex);
            }

        }

        private EElectrometerModel GetElectrometerModel()
        {
            var eModel = EElectrometerModel.None;

            var nInput = 0;
            lock (m_commsLock)
            {
                if (m_idZ != -1)
                {
                    nInput = m_SC.get_InputsPort((short)m_idZ, MACRO_1);
                }
            }

            //Mask the bits we are interesed in
            var eDetect = (EElectrometerDetectBits)(nInput & (INPUT_Z_ELECTROMETER_DETECT_0 | INPUT_Z_ELECTROMETER_DETECT_1));
            // Both detect bits set (0x03) falls to the default case and reports Error.
            switch (eDetect)
            {
                case EElectrometerDetectBits.None:
                    eModel = EElectrometerModel.None;
                    break;

                case EElectrometerDetectBits.HighSpeed:
                    eModel = EElectrometerModel.HighSpeed;
                    break;

                case EElectrometerDetectBits.Standard:
                    eModel = EElectrometerModel.Standard;
                    break;

                default:
                    eModel = EElectrometerModel.Error;
                    break;
            }

            return eModel;
        }

        private EElectrometerGain GetElectrometerGain()
        {
            var eGain = EElectrometerGain.x1;

            var nOutput = 0;
            lock (m_commsLock)
            {
                if (m_idZ != -1)
                {
                    nOutput = m_SC.get_OutputsPort((short)m_idZ, MACRO_1);
                }
            }

            // Mask the bits we are interested in
            var eGainBits = (EElectrometerGainBits)(nOutput & (OUTPUT_Z_ELECTROMETER_GAIN_0 | OUTPUT_Z_ELECTROMETER_GAIN_1 | OUTPUT_Z_ELECTROMETER_GAIN_2));
            // Only the five listed combinations are recognised. Any other pattern, such as bit 5
            // alone (0x20), reads back as x1.
            switch (eGainBits)
            {
                case EElectrometerGainBits.x1:
                    eGain = EElectrometerGain.x1;
                    break;

                case EElectrometerGainBits.x10:
                    eGain = EElectrometerGain.x10;
                    break;

                case EElectrometerGainBits.x100:
                    eGain = EElectrometerGain.x100;
                    break;

                case EElectrometerGainBits.x1000:
                    eGain = EElectrometerGain.x1000;
                    break;

                case EElectrometerGainBits.x10000:
                    eGain = EElectrometerGain.x10000;
                    break;

                default:
                    eGain = EElectrometerGain.x1;
                    break;
            }

            return eGain;
        }

        private void SetElectrometerGain(EElectrometerGain gain)
        {
            var eGainBits = EElectrometerGainBits.x1;
            switch (gain)
            {
                case EElectrometerGain.x1:
                    eGainBits = EElectrometerGainBits.x1;
                    break;

                case EElectrometerGain.x10:
                    eGainBits = EElectrometerGainBits.x10;
                    break;

                case EElectrometerGain.x100:
                    eGainBits = EElectrometerGainBits.x100;
                    break;

                case EElectrometerGain.x1000:
                    eGainBits = EElectrometerGainBits.x1000;
                    break;

                case EElectrometerGain.x10000:
                    eGainBits = EElectrometerGainBits.x10000;
                    break;

                default:
                    throw new ArgumentException();
            }

            //Unset the electrometer gain bits, and set our ones if the electrometer exists
            lock(m_commsLock)
            {
                if (m_idZ != -1)
                {
                    var nOutput = m_SC.get_OutputsPort((short)m_idZ, MACRO_1);
                    // This is a read-modify-write under m_commsLock, so output bits outside Mask
                    // are kept. Example: port 0x0044 with gain x100 becomes (0x0044 & ~0x23) |
                    // 0x21 = 0x0065.
                    nOutput &= ~((int) EElectrometerGainBits.Mask);
                    nOutput |= (int) (EElectrometerGainBits.Mask & eGainBits);
                    m_SC.set_OutputsPort((short)m_idZ, MACRO_1, nOutput);
                }
            }
        }
               
        private bool GetLaserEnabled()
        {
            var nOutput = 0;
            lock(m_commsLock)
            {
                if (m_idXY != -1)
                {
                    nOutput = m_SC.get_OutputsPort((short)m_idXY, MACRO_1);
                }
            }
            
            return (nOutput & OUTPUT_XY_LASER_ENABLE) != 0;
        }

        /// <summary>
        /// Sets or clears only bit 0 of the X-Y controller outputs; the other bits are written back
        /// unchanged.
        /// </summary>
        private void SetLaserEnabled(bool enabled)
        {
            var nOutput = 0;
            lock(m_commsLock)
            {
                if (m_idXY != -1)
                {
                    nOutput = m_SC.get_OutputsPort((short)m_idXY, MACRO_1);
                    if (enabled)
                    {
                        nOutput |= OUTPUT_XY_LASER_ENABLE;
                    }
                    else
                    {
                        nOutput &= ~OUTPUT_XY_LASER_ENABLE;
                    }

                    m_SC.set_OutputsPort((short)m_idXY, MACRO_1, nOutput);
                }
            }
        }

        private bool GetPiezoEnabled()
        {
            var nOutput = 0;
            lock(m_commsLock)
            {
                if (m_idXY != -1)
                {
                    nOutput = m_SC.get_OutputsPort((short)m_idXY, MACRO_1);
                }
            }
            
            return (nOutput & OUTPUT_XY_PIEZO_ENABLE) != 0;
        }

        private void SetPiezoEnabled(bool enabled)
        {
            var nOutput = 0;
            lock(m_commsLock)
            {
                if (m_idXY != -1)
                {
                    nOutput = m_SC.get_OutputsPort((short)m_idXY, MACRO_1);
                    if (enabled)
                    {
                        nOutput |= OUTPUT_XY_PIEZO_ENABLE;
                    }
                    else
                    {
                        nOutput &= ~OUTPUT_XY_PIEZO_ENABLE;
                    }
                    m_SC.set_OutputsPort((short)m_idXY, MACRO_1, nOutput);
                }
            }
        }

        public UInt64 GetUnitID()
        {
            var unitId = (ulong)0;
            try
            {
                lock (m_commsLock)
                {
                    if (m_idZ != -1)
                    {
                        var replyStr = m_SC.SendStringToController((short)m_idZ, "XVR,5\r");
                        // Takes 17 characters from offset 11 of the XVR reply, removes dashes and
                        // parses the rest as hexadecimal. A short or non-hex reply throws, and 0
                        // is returned.
                        var strUnit = "0x" + replyStr.Substring(11, 17).Replace("-", "");
                        unitId = Convert.ToUInt64(strUnit, 16);
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine("Positioner - Error getting Unit ID: {0}", ex.Message);
                // Swallow exception
            }
            return unitId;
        }

        public Byte[] GetLicenseData()
        {
            //58 Bytes of data = 464 bits
            //Stored on controller as 16 items (480 bits) => 30 bits each.
            //Each element stores 30 bits to allow room for expansion to 64bit with RT
            var licenceData = new Byte[0];
            try
            {
                // ceil(464 / 30) = 16 items, held in PA elements LICENSE_DATA_START_INDEX to
                // LICENSE_DATA_START_INDEX + 15.
                var itemsInLicence = (int) Math.Ceiling((double)LICENSE_DATA_BITS/BITS_PER_ITEM);
                UInt32[] LicencesA = null;

                lock (m_commsLock)
                {
                    if (m_idZ != -1)
                    {
                        // Licence data lives on the Z controller in the PA array of macro 'Y'. PA
                        // element LICENSE_DATA_VERSION must equal LICENSE_VERSION before any item
                        // is read.
                        var version = m_SC.get_ArrayElement((short)m_idZ, MACRO_2, (short)EFlexDcArrays.PA,
                                                            LICENSE_DATA_VERSION);
                        if (version != LICENSE_VERSION)
                        {
                            throw new DeviceUserMsgException("The device does not contain valid License Data.");
                        }

                        // Get the data - it should be 16 valid data elements
                        LicencesA = new UInt32[itemsInLicence];

                        for (var i = 0; i < itemsInLicence; i++)
                        {
                            var data = m_SC.get_ArrayElement((short) m_idZ, MACRO_2, (short) EFlexDcArrays.PA,
                                                             (short) (LICENSE_DATA_START_INDEX + i));

                            // Each stored item must fit in 30 bits, 0 to 2^30 − 1; otherwise the
                            // whole read is rejected.
                            if ((data < 0) || (data >= (1 << (int) BITS_PER_ITEM)))
                            {
                                throw new DeviceUserMsgException("The device does not contain valid License Data.");
                            }

                            LicencesA[i] = (UInt32) data;
                        }
                    }
                }

                // The data is stored as little endian bytes in LicencesA
                licenceData = ConvertLicenseData(LicencesA);

            }
            catch (Exception ex)
            {
                // Every failure, including a bad version or an out-of-range item, is logged here
                // and an empty array is returned. With no Z controller the result is also empty.
                Console.WriteLine("Positioner - Error getting License Data: {0}", ex.Message);
                // Swallow exception
            }
            return licenceData;
        }

        /// <summary>
        /// Converts the bytes to 30-bit items and writes them into the Z controller's PA array,
        /// then saves to flash. Any failure is rethrown as a DeviceUserMsgException.
        /// </summary>
        public void StoreLicenseData(Byte[] LicenseData)
        {
            try
            {
                // Convert to little-endian bit representation - including rounding LicenseData up to a multiple of 8 bits
                var licenseBits = ConvertLicenseData(LicenseData); 

                lock (m_commsLock)
                {
                    Console.WriteLine("StoreLicenseData: Stop motors and macros");
                    // Macros on both axes are killed before #AUTOEX is run and the array is
                    // written.
                    m_SC.ProgramKill((short)m_idZ, 66); //ASCII code for B (Both axes)

                    Console.WriteLine("UpdateMacro: Program Initialize");
                    m_SC.ProgramExecute((short)m_idZ, MACRO_1, "#AUTOEX"); //Deals with the flash wear levelling vars


                    if (m_idZ != -1)
                    {
                        // The version element is written before the items. Only LICENSE_VERSION
                        // (1) is accepted by GetLicenseData.
                        m_SC.set_ArrayElement((short) m_idZ, MACRO_2, (short) EFlexDcArrays.PA, LICENSE_DATA_VERSION,
                                              1); // Mark it as valid
                        // licenseBits holds 16 items for a 58-byte input, so this fills PA
                        // elements LICENSE_DATA_START_INDEX to LICENSE_DATA_START_INDEX + 15.
                        for (var i = 0; i < licenseBits.Length; i++)
                        {
                            m_SC.set_ArrayElement((short) m_idZ, MACRO_2, (short) EFlexDcArrays.PA,
                                                  (short) (LICENSE_DATA_START_INDEX + i),
                                                  (int) licenseBits[i]);
                        }
                    }

                    //Save this new configuration to flash
                    m_SC.SaveFlashParameters((short)m_idZ, MACRO_2);
                }
            }
            catch (Exception ex)
            {
                throw new DeviceUserMsgException("Failed to write License Data:\n" + ex.Message, ex);
            }
        }

        #endregion Public functions

        #region Events

        /// <summary>
        /// Event raised when the device throws an exception while running asynchronously - for example in a timer
        /// </summary>
        public event EventHandler<DeviceErrorEventArgs> DeviceErrorOccurred;

        private void OnDeviceErrorOccurred(DeviceErrorEventArgs e)
        {
            var ev = DeviceErrorOccurred;
            if (ev != null)
            {
                ev(this, e);
            }
        }

        private void OnDeviceErrorOccurred(Exception ex)
        {
            OnDeviceErrorOccurred(new DeviceErrorEventArgs(ex));
        }
        
        #endregion Events
    }
}
