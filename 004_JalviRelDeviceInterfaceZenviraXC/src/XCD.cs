/*
 * Drives a three-axis motion controller over a network link, exposing each axis as a set-point
 * parameter and running numbered routines inside a macro program stored on each axis. Connect
 * opens the link, compares each axis's stored macro with a checksummed program file or embedded
 * resource and reflashes it when they differ, reads the I/O lines into the settings, then starts
 * the controller's polling worker. Each poll result arrives in XCD_NewData, is stored through
 * XcdStatus (which pulses a wait handle) and is turned into positions, errors and
 * set-point-reached events by TimerTick on a pool thread. Moves, homing, halts and tuning write
 * arguments, a routine number and a sequence number into axis user variables, and waiting code
 * watches later statuses for that sequence number and for the routine variable returning to -1.
 * All command traffic is serialised by m_commsLock, and the electrometer gain, laser and piezo
 * settings map to negative-logic I/O lines on the axes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Threading;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using Parameter = JalviRel.ScanDevices.Parameter;
using JalviRel.CommsLibrary;
using JalviRel.ScanDevices;
using JalviRel.DeviceInterface.ZenviraXCD.Command;
using JalviRel.DeviceInterface.ZenviraXCD.Response;
using JalviRel.DeviceInterface.ZenviraXCD.Results;

namespace JalviRel.DeviceInterface.ZenviraXCD
{
    public class XCD : IPositioner, IDeviceController, ITriggerSource, ILicenseData, IDeviceError, IDeviceSearch
    {
        #region Constructor

        /// <summary>
        /// Builds default settings and one AxisParameter per EParamAxis value, added in enum order
        /// so that a parameter's index in m_Parameters equals its axis value; the set-point
        /// handlers rely on that by casting IndexOf back to EParamAxis.
        /// </summary>
        public XCD()
        {
            XcdSettings settings = new XcdSettings();
            settings.IPAddress = IPAddress.Parse("192.168.10.11");
            // Every move, homing and tuning run writes ToCounts of this speed as the axis
            // velocity; with COUNTS_PER_M at 1E3 the default gives 5.
            settings.Speed = 5E-3;
            // Goes through the private setter so that SettingChanged is hooked up from the start.
            Settings = settings;

            m_Parameters = new ParameterCollection.EditableParameterCollection();
            // Enum values are 0, 1 and 2, so they double as indexes into m_AxisValues and
            // m_aiSetPointReachedCount.
            EParamAxis[] aeParamAxis = (EParamAxis[])Enum.GetValues(typeof(EParamAxis));
            m_AxisValues = new Dictionary<string, double>[aeParamAxis.Length];
            foreach (EParamAxis eParamAxis in aeParamAxis)
            {
                Dictionary<string, double> dictionary = new Dictionary<string, double>();
                // The same dictionary instance is handed to the AxisParameter below and is later
                // rewritten in place by TimerTick, so the parameter sees live position, speed and
                // error readings.
                m_AxisValues[(int)eParamAxis] = dictionary;
                dictionary.Add("Position", 0.0);
                dictionary.Add("Speed", 0.0);
                dictionary.Add("Error", 0.0);
                AxisParameter axisParameter = new AxisParameter(eParamAxis.ToString() + " axis", "m", 0, 0.1, dictionary);
                axisParameter.SetPoint = 0.0;
                m_Parameters.Add(axisParameter);
                // ValidatingSetPoint resets the stopped-poll counter and SetPointChanged starts
                // the move; both fire from the parameter, not from this class.
                axisParameter.SetPointChanged += axis_SetPointChanged;
                axisParameter.ValidatingSetPoint += axis_ValidatingSetPoint;
            }
            // One consecutive "routine finished" poll count per axis, used by GetAxisStatus to
            // decide when an axis has stopped.
            m_aiSetPointReachedCount = new int[aeParamAxis.Length];

            // Start Sequence Number from 1000 to avoid clash with things like Soft Halt
            m_nSequenceNumber = 1000;
        }

        /// <summary>
        /// Exposes the live per-axis dictionaries to derived classes; the values are in metres
        /// after FromCounts.
        /// </summary>
        protected Dictionary<string, double>[] AxisValues { get { return m_AxisValues; } }

        #endregion

        #region IDeviceController implementation

        public string Name
        {
            get { return "VersaSCAN 2 Motion Controller"; }
        }

        public string Description
        {
            get { return "Controls a 3 axis positioning system"; }
        }

        /// <summary>
        /// When true, GetMacro looks for ".tune" program files instead of ".dat" ones, which
        /// changes what VerifyMacro compares against on the next Connect.
        /// </summary>
        public bool TuningMode { get; set; }

        /// <summary>
        /// The setter moves the SettingChanged subscription from the old settings object to the new
        /// one, so only the current settings can push changes to the hardware.
        /// </summary>
        public object Settings
        {
            get { return m_Settings; }
            private set {
                if ( null != m_Settings )
                {
                    m_Settings.SettingChanged -= Settings_SettingChanged;
                }
                if ( null != value )
                {
                    ((Settings)value).SettingChanged += Settings_SettingChanged;
                }
                // A value that is not an XcdSettings fails this cast after it has already been
                // subscribed.
                m_Settings = (XcdSettings)value;
            }
        }

        /// <summary>
        /// Round-trips the settings through the shared Settings serializer; an empty or null string
        /// clears the settings instead of deserialising.
        /// </summary>
        public string SerialisedSettings
        {
            get { return null == m_Settings ? "" : DeviceInterface.Settings.Serialize(m_Settings); }
            set
            {
                if ( string.IsNullOrEmpty( value ) )
                {
                    Settings = null;
                }
                else
                {
                    Settings = (XcdSettings)DeviceInterface.Settings.Deserialize(typeof(XcdSettings), value);
                }
            }
        }

        /// <summary>
        /// Callers get a read-only view; only this class can add or remove axis parameters.
        /// </summary>
        public ParameterCollection Parameters
        {
            get { return null == m_Parameters ? null : m_Parameters.ReadOnlyCollection; }
        }

        /// <summary>
        /// The instrument object is created once and reused across reconnects; the shared variables
        /// it polls are FeedbackPosition, FeedbackVelocty, PositionError and user variables 16, 19
        /// and 10, which GetAxisStatus and WaitForMacroToEnd read back.
        /// </summary>
        public void Connect()
        {
            if ( null == m_Xcd ) {
                m_Xcd = new InstrumentXCD();
                // We need to request the shared variables we're interested in
                m_Xcd.Parameters = new EParamID[] {
                    EParamID.FeedbackPosition, EParamID.FeedbackVelocty, EParamID.PositionError,
                    EParamID.UserVariable16, EParamID.UserVariable19, EParamID.UserVariable10 
                };
                // Add event handler for responses to polling commands for shared variables
                m_Xcd.NewData += XCD_NewData;
            }

            try
            {
                // InitialiseControllers takes m_commsLock again; that is allowed because Monitor
                // locks are re-entrant on the same thread.
                lock (m_commsLock)
                {
                    m_Xcd.Address = m_Settings.IPAddress.ToString();
                    m_Xcd.Connect();

                    // Runs while m_bIsConnected is still false, which is why the Get* I/O readers
                    // also accept m_bInitialising.
                    InitialiseControllers();
                }

                // Start the polling thread
                StartTimer();

                // Set only after initialisation and the polling start both succeed, so any
                // exception above leaves it false and the finally block tears the link down again.
                m_bIsConnected = true;

            }
            finally
            {
                // Runs on both success and failure; on failure it calls Disconnect and the
                // exception keeps propagating.
                if (!IsConnected)
                {
                    Disconnect();
                }
            }


        }

        /// <summary>
        /// Stops polling before taking the comms lock, and StopTimer sets the status event so any
        /// waiter in WaitForMacroToEnd wakes instead of blocking on updates that will not come.
        /// </summary>
        public void Disconnect()
        {
            StopTimer();
            lock (m_commsLock)
            {
                if (null != m_Xcd)
                {
                    m_Xcd.Disconnect();
                }

            }

            // Cleared last, so GetAxisStatus and the I/O setters still see a connected device
            // until the link is closed.
            m_bIsConnected = false;
        }

        public bool IsConnected {
            get { return m_bIsConnected; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Pushes user edits of gain, laser and piezo settings to the I/O lines; other property
        /// names are ignored.
        /// </summary>
        private void Settings_SettingChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // InitialiseControllers writes hardware readings into the settings, and this guard
            // stops those writes from being echoed back to the hardware.
            if ( m_bInitialising )
            {
                return;
            }

            switch ( e.PropertyName )
            {

                case "ElectrometerGain": // We need to use hardcode name for binding
                    SetElectrometerGain( m_Settings.ElectrometerGain );
                    break;
                case "LaserEnabled":  // We need to use hardcode name for binding
                    SetLaserEnabled(m_Settings.LaserEnabled);
                    break;
                case "PiezoEnabled":  // We need to use hardcode name for binding
                    SetPiezoEnabled(m_Settings.PiezoEnabled);
                    break;
                default:
                break;
            }

        }

        /// <summary>
        /// Clears the axis's stopped-poll count before a new set point is accepted, so a "finished"
        /// status from the previous move cannot be taken as reaching the new one.
        /// </summary>
        private void axis_ValidatingSetPoint(object sender, Parameter.ValidatingSetPointEventArgs e)
        {
            Parameter parameter = (Parameter)sender;
            // Relies on m_Parameters holding the axes in EParamAxis order, as set up by the
            // constructor.
            EParamAxis eParamAxis = (EParamAxis)m_Parameters.IndexOf( parameter );

            lock ( m_commsLock )
            {
                m_aiSetPointReachedCount[(int)eParamAxis] = 0;
            }
        }

        /// <summary>
        /// Starts a move for the axis whose set point changed; nothing is sent when disconnected,
        /// so the new set point only takes effect on a later change.
        /// </summary>
        private void axis_SetPointChanged(object sender, EventArgs e)
        {
            AxisParameter parameter = (AxisParameter)sender;
            EParamAxis eParamAxis = (EParamAxis)m_Parameters.IndexOf(parameter);
            EChannel eChannel = GetControllerAxis(eParamAxis);

            if ( IsConnected )
            {
                lock (m_commsLock)
                {
                    // The velocity is written before every move so a changed Speed setting applies
                    // to the next move.
                    Assign32 assign = new Assign32(eChannel, EParamID.Velocity, ToCounts(m_Settings.Speed));
                    m_Xcd.SendCommand(assign);

                    // Five slots, indexed by EMoveParameters, that RunMacro copies into user
                    // variables 00 to 04; unused trigger slots stay 0.
                    double[] macroParameters = new double[] { 0, 0, 0, 0, 0 };

                    // The set point is clipped to the parameter's limits and converted to counts;
                    // for example 0.05 m becomes 50 counts.
                    double setPoint = parameter.LimitSetpoint(parameter.SetPoint);
                    macroParameters[(int)EMoveParameters.TargetPosition] = ToCounts(setPoint);
                    SetTriggeringParameters(eChannel, macroParameters);

                    // Also starts the axis macro if its script is not running and gives the move a
                    // new sequence number.
                    RunMacro(eChannel, ERoutine.Move, macroParameters);

                    // Reset again after sending, in case the poll thread counted a finished status
                    // from the previous move in the meantime.
                    m_aiSetPointReachedCount[(int)eParamAxis] = 0;
                }
            }
        }

        /// <summary>
        /// Fills the trigger slots of the move arguments from the current trigger mode and the
        /// stored start, end and step, all converted to counts.
        /// </summary>
        private void SetTriggeringParameters(EChannel axis, double[] parameters)
        {
            switch (m_eTriggerMode)
            {
                case ETriggerMode.Off:
                    parameters[(int)EMoveParameters.TriggerMode] = 0;
                    break;
                case ETriggerMode.Triggered:
                    double triggerStart = ToCounts(m_dTriggerStart);
                    double triggerStep = Math.Abs(ToCounts(m_dTriggerStep));
                    // Only a step that converts to exactly zero counts is rejected, since
                    // TriggerCount divides by it.
                    if (triggerStep == 0)
                    {
                        throw new ArgumentException("TriggerStep is too small");
                    }
                    // The step is made negative for a scan that runs from a higher start to a
                    // lower end, so the macro steps in the direction of travel.
                    if (m_dTriggerEnd < m_dTriggerStart)
                    {
                        triggerStep *= -1;
                    }
                    parameters[(int)EMoveParameters.TriggerMode] = 1;
                    parameters[(int)EMoveParameters.TriggerStart] = triggerStart;
                    parameters[(int)EMoveParameters.TriggerIncrement] = triggerStep;
                    // For example start 0, end 0.01 m and step 0.002 m give 0, 10 and 2 counts,
                    // and TriggerCount gives 6 triggers.
                    parameters[(int)EMoveParameters.TriggerCount] = TriggerCount;
                    break;
                // Stepped mode sends one trigger whose increment is the whole start-to-end
                // distance.
                case ETriggerMode.Stepped:
                    double triggerStartStepped = ToCounts(m_dTriggerStart);
                    double triggerEndStepped = ToCounts(m_dTriggerEnd);
                    double triggerDistanceStepped = triggerEndStepped - triggerStartStepped;
                    parameters[(int)EMoveParameters.TriggerMode] = 2;
                    parameters[(int)EMoveParameters.TriggerStart] = triggerStartStepped;
                    parameters[(int)EMoveParameters.TriggerIncrement] = triggerDistanceStepped;
                    parameters[(int)EMoveParameters.TriggerCount] = 1;
                    break;
                default:
                    throw new NotSupportedException("This trigger mode is not supported");
            }
        }

        /// <summary>
        /// Private backing events; the public NewValues and SetPointReached accessors below add and
        /// remove handlers on these.
        /// </summary>
        private event EventHandler m_NewValuesHandler;

        private event EventHandler m_SetPointReachedHandler;

        public event EventHandler NewValues
        {
            add { m_NewValuesHandler += value; }
            remove { m_NewValuesHandler -= value; }
        }

        /// <summary>
        /// Raised from TimerTick on a thread-pool thread, so handlers must not assume the UI
        /// thread.
        /// </summary>
        protected void OnNewValues(EventArgs e)
        {
            if (null != m_NewValuesHandler)
            {
                m_NewValuesHandler(this, e);
            }
        }

        public event EventHandler SetPointReached
        {
            add { m_SetPointReachedHandler += value; }
            remove { m_SetPointReachedHandler -= value; }
        }

        protected void OnSetPointReached(EventArgs e)
        {
            if (null != m_SetPointReachedHandler)
            {
                m_SetPointReachedHandler(this, e);
            }
        }

        /// <summary>
        /// Brings the controller into a known state: checks each channel's firmware, powers the
        /// axes, verifies or reflashes each axis macro, sets I/O directions and loads the I/O state
        /// into the settings.
        /// </summary>
        private void InitialiseControllers()
        {
            // While this flag is set the I/O readers work even though IsConnected is still false,
            // and SettingChanged does not write back.
            m_bInitialising = true;

            // Nested inside Connect's lock, so no poll-driven command can interleave with the
            // initialisation sequence.
            lock (m_commsLock)
            {
                if (null != m_Xcd)
                {
                    List<EChannel> comprehensiveChannelList = new List<EChannel>(new[] { EChannel.CPU, EChannel.X, EChannel.Y, EChannel.Z });
                    foreach (EChannel channel in comprehensiveChannelList) // For some reason the CPU needs to be done at the beginning rather than the end
                    {
                        try
                        {
                            if (EChannel.CPU != channel)
                            {
                                ConfigurationRevision configurationRevision = m_Xcd.SendCommand(new GetConfRevision(channel)) as ConfigurationRevision; // This needs to be done before interpreting any other data
                                Console.WriteLine("{0} Axis Configuration: {1}", channel, configurationRevision.Revision);
                            }

                            XcdVersion xcdVersion = m_Xcd.SendCommand(new GetVersion(channel)) as XcdVersion; // This needs to be done after interpreting the configuration revision
                            Console.WriteLine("Motion Controller {0} Version: {1}", channel, xcdVersion.Firmware);
                        }
                        catch (Exception e)
                        {
                            // Any failure reading revision or version for a channel stops
                            // initialisation; Connect then disconnects.
                            throw new DeviceUserMsgException(string.Format("Failed to communicate with Motion controller {0}", channel), e);
                        }

                        if ( EChannel.CPU == channel ) // Channel 0 is the CPU, not the Axes
                        {
                            // Enable Power Supplies to all axes
                            m_Xcd.SendCommand( new SetPowerSupplies( 0x7 ) );

                            // set to trigger the XCD on the rising edge
                            m_Xcd.SendCommand( new SetTriggerPolarity( false ) );
                        }
                        else
                        {
                            // Need to compare axis macro now with version in configuration file & override if different
                            try
                            {
                                // A checksum or length mismatch triggers a reflash; a missing
                                // program file also fails verification and then makes UpdateMacro
                                // throw.
                                if (!VerifyMacro(channel))
                                {
                                    Console.WriteLine("{0} Axis Macro program needs updating", channel);
                                    UpdateMacro(channel);
                                }
                            }
                            catch (Exception e)
                            {
                                throw new DeviceErrorException(string.Format("Failed to update program in the {0} Axis.", channel), e);
                            }
                        }
                    }

                    // Enable the Input/Output ports on the axes
                    m_Xcd.SendCommand( new Configure( EChannel.X, EParamID.IoDirection_RC, IO_DIRECTION_X ) );
                    m_Xcd.SendCommand( new Configure( EChannel.Y, EParamID.IoDirection_RC, IO_DIRECTION_Y ) );
                    m_Xcd.SendCommand( new Configure( EChannel.Z, EParamID.IoDirection_RC, IO_DIRECTION_Z ) );
                }

                // Check to see if anything attached to Electrometer Gain io
                m_Settings.ElectrometerModel = GetElectrometerModel();
                // Read Electrometer Gain io
                m_Settings.ElectrometerGain = GetElectrometerGain();

                // Read Laser io
                m_Settings.LaserEnabled = GetLaserEnabled();

                // Read Piezo Enabled io
                m_Settings.PiezoEnabled = GetPiezoEnabled();
            }

            // Returns the I/O readers and SettingChanged to normal behaviour once the hardware
            // state has been copied into the settings.
            m_bInitialising = false;
        }

        /// <summary>
        /// Reflashes one axis: stops and kills it, erases flash, writes the decoded program in
        /// numbered chunks, restores parameters, clears the home flag and restarts the macro.
        /// </summary>
        private void UpdateMacro( EChannel axis )
        {
            // Read macro from embedded resource
            byte[] macroData = GetMacro(axis);
            // An axis with no program file or resource cannot be updated, so this is reported
            // before anything on the axis is stopped or erased.
            if (null == macroData || macroData.Length == 0)
            {
                throw new DeviceErrorException(string.Format("Cannot find program for the {0} Axis.", axis));
            }

            Console.WriteLine("UpdateMacro: Stop movement and macros");
            // Stop Motion, Stop Macro Program, and disable Axis
            ResponseXCDBase response = m_Xcd.SendCommand(new StopProgram(axis));
            response = m_Xcd.SendCommand(new Kill(axis));

            Console.WriteLine("UpdateMacro: Erase Flash");
            // Erase the flash from the axis
            response = m_Xcd.SendCommand(new EraseFlash(axis));

            // Program 
            int chunkNumber = 0;
            // Chunks are 40 bytes; a 100-byte program is written as chunks 0, 1 and 2 of 40, 40
            // and 20 bytes.
            const int chunkLength = 40;
            for (int offset = 0; offset < macroData.Length; offset += chunkLength)
            {
                // Only the last chunk can be shorter than chunkLength.
                int remainingBytes = Math.Min(chunkLength, macroData.Length - offset);

                Console.WriteLine("UpdateMacro: Program Download chunk {0}", chunkNumber);

                response = m_Xcd.SendCommand( new WriteFlash( axis, chunkNumber, macroData, offset, remainingBytes ));
                // SendCommand throws on a rejected chunk, which ends the update before the
                // program is restarted.
                if (response.ResponseCode != EResponseCode.Ok)
                {
                    Console.WriteLine("Flash write error!");
                }
                ++chunkNumber;
            }

            Console.WriteLine("UpdateMacro: Complete - Restarting Program");

            // Restore parameters instead of calling Execute ScriptID=0
            response = m_Xcd.SendCommand(new RestoreParameters(axis));

            // Clear homed flag (although may not be enough to ensure homing)
            SetParamFloat(axis, EParamID.FlagHome, 0);

            // Start the Macro
            // This Script will normally start on boot up
            // But we need to kick start it after the update for this Axis
            response = m_Xcd.SendCommand(new StartProgram(axis));
        }

        /// <summary>
        /// Compares the axis's reported macro checksum and length with values computed from the
        /// program file or resource; returns false when either differs or no usable program block
        /// is found.
        /// </summary>
        private bool VerifyMacro(EChannel axis)
        {
            /* Get the checksum and length of program in an axis */
            bool bMacroMatches = false;

            // Read macro stats from axis
            CommandXCDBase axisMacroStatsCommand = new Command.Report32(axis, new[] { EParamID.XmsCheckSum_R, EParamID.XmsLength_R });
            Response.Report32 axisMacroStatsResponse = (Response.Report32)m_Xcd.SendCommand(axisMacroStatsCommand);

            // Index 0 and 1 follow the order of the two parameters requested above.
            uint axisMacroCheckSum = axisMacroStatsResponse.GetUInt32( 0 );
            uint axisMacroLength = axisMacroStatsResponse.GetUInt32( 1 );

            // Read macro from embeded resource
            byte[] embeddedMacroData = GetMacro(axis);

            if (embeddedMacroData != null) // There's an embedded macro
            {
                // Finds the checksummed program block inside the decoded S-record data; null when
                // no block's stored checksum matches.
                byte[] macroData = ExtractProgramData(embeddedMacroData);
                if (macroData != null && macroData.Length >= 12)
                {
                    // The checksum skips the block's first 12 bytes.
                    uint macroCheckSum = Extensions.Adler32(macroData.Skip(12));
                    // Offset 6 of the extracted block is the same 16-bit length field that
                    // ExtractProgramData read at cksumIdx + 2, since the block starts 4 bytes
                    // before the marker; the axis reports that length minus 8.
                    uint macroLength = (uint)BitConverter.ToUInt16(macroData, 6) - 8;

                    // Both values must match; a block shorter than 12 bytes leaves the result
                    // false.
                    bMacroMatches = (axisMacroCheckSum == macroCheckSum) && (axisMacroLength == macroLength);
                }
            }

            return bMacroMatches;
        }

        /// <summary>
        /// Starts the axis macro only if the last polled status shows its script stopped, then
        /// waits so that the following RunMacro talks to a running script.
        /// </summary>
        private void StartMacro(EChannel axis)
        {
            bool axisRunning = false; // Is the script running for this Axis
            XcdAxisStatus axisStatus = XcdStatus[axis];
            // Uses the cached poll status, so a missing status makes the indexer throw out of
            // RunMacro.
            axisRunning = axisStatus.Status.ScriptRun;

            if (!axisRunning)
            {
                m_Xcd.SendCommand(new StartProgram(axis));

                // This delay is to give the Response a chance to update
                // and more importantly, an opportunity to check axisStatus.Status.ScriptRun
                m_XcdStatusUpdated.WaitOne(200); // Wait for response, or gently timeout.
                Thread.Sleep(0);
                // Setting 999 here means RunMacro's increment produces 1000 for the routine it is
                // about to start.
                m_nSequenceNumber = 999;  
                // Wait for macro to end with an unknown sequence number, so as to wait for Response
                WaitForMacroToEnd(axis, 1000);
                // We've already defined what the next sequence number will be
            }
        }

        /// <summary>
        /// Scans the decoded data for the two-byte marker, reads a 16-bit length after it and a
        /// 32-bit checksum 4 bytes before it, and returns the first block whose Adler-32 over
        /// length - 4 bytes from the marker equals that stored checksum.
        /// </summary>
        private byte[] ExtractProgramData(byte[] macroData)
        {
            byte[] extractedMacroData = null;

            // Start before the Checksum
            // End before Length is out of bounds
            for (int cksumIdx = 4; cksumIdx < (macroData.Count() - 3); ++cksumIdx) // Last 4 bytes are CHECKSUM, must have length of at least 4 for program data 
            {
                // Look for SC 'T'
                if (macroData[cksumIdx] == 0x51 && macroData[cksumIdx + 1] == 0xAA)  // 0x51=SC, 0xAA=T 
                {
                    // The length counts from the checksum's first byte, that is from cksumIdx - 4,
                    // so it covers checksum, marker, length field and program.
                    ushort length = BitConverter.ToUInt16(macroData, cksumIdx + 2);
                    // Rejects a length that would run past the end of the data.
                    if (cksumIdx - 4 + length <= macroData.Length) // Check that the length is valid
                    {
                        uint lengthBasedChecksum = BitConverter.ToUInt32(macroData, cksumIdx - 4);
                        // The checksum covers the block minus its own 4 checksum bytes, starting
                        // at the marker.
                        uint calculatedChecksum = Extensions.Adler32(macroData.Skip(cksumIdx).Take(length - 4));
                        if (lengthBasedChecksum == calculatedChecksum)
                        {
                            // This is the only program in the embedded file
                            extractedMacroData = macroData.Skip(cksumIdx - 4).Take((int)length).ToArray();
                            break; // Exit loop
                        }
                    }
                }
            }
            return extractedMacroData;
        }

        /// <summary>
        /// Loads an axis program from a file next to the assembly if one exists, otherwise from the
        /// built-in resource for that axis, and decodes it from S-record form; returns null for any
        /// other channel.
        /// </summary>
        private byte[] GetMacro( EChannel axis )
        {
            byte[] macroData = null;
            Stream stream = null;
            string path = Assembly.GetExecutingAssembly().Location;
            // The extension carries the axis name, for example ".datX" or, in tuning mode,
            // ".tuneX".
            string ext = ".dat" + axis.ToString();
            if (TuningMode)
            {
                ext = ".tune" + axis.ToString();
            }
            // For an assembly at Dir/Lib.dll and axis Y this gives Dir/Lib.datY.
            string filePath = Path.ChangeExtension(path, ext);
            if (File.Exists(filePath))
            {
                stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            }
            else
            {
                // The resource fallback is the same in tuning mode, so a missing ".tune" file
                // falls back to the regular program.
                switch (axis)
                {
                    case EChannel.X:
                        stream = new MemoryStream(Properties.Resources.Cyrivik_Scan_X);
                        break;
                    case EChannel.Y:
                        stream = new MemoryStream(Properties.Resources.Cyrivik_Scan_Y);
                        break;
                    case EChannel.Z:
                        stream = new MemoryStream(Properties.Resources.Cyrivik_Scan_Z);
                        break;
                }
            }
            if (null != stream)
            {
                SRecord srecord = new SRecord();
                srecord.BaseAddress = 0x3E8000;
                try
                {
                    // The stream is closed in the finally block whether decoding succeeds or
                    // throws.
                    macroData = srecord.Decode(stream);
                }
                finally
                {
                    stream.Close();
                }
            }
            return macroData;
        }

        /// <summary>
        /// The trigger properties only store values in metres; they take effect when
        /// SetTriggeringParameters runs for the next set-point move.
        /// </summary>
        public ETriggerMode TriggerMode
        {
            get { return m_eTriggerMode; }
            set { m_eTriggerMode = value; }
        }

        public double TriggerStart
        {
            get { return m_dTriggerStart; }
            set { m_dTriggerStart = value; }
        }

        public double TriggerEnd
        {
            get { return m_dTriggerEnd; }
            set { m_dTriggerEnd = value; }
        }

        public double TriggerStep
        {
            get { return m_dTriggerStep; }
            set { m_dTriggerStep = value; }
        }

        /// <summary>
        /// Number of triggers between start and end: 1 + floor(tolerance + distance / step), all in
        /// counts.
        /// </summary>
        public int TriggerCount
        {
            get
            {
                double triggerStart = ToCounts(m_dTriggerStart);
                double triggerEnd = ToCounts(m_dTriggerEnd);
                double triggerShift = Math.Abs(ToCounts(m_dTriggerStep));
                // The small constant added before Floor lets a quotient just below a whole number
                // count as that number; 10 counts over 2-count steps gives 1 + floor(5.001) = 6.
                return 1 + (int)Math.Floor(OFFSET_CAL_SPEED_MM + Math.Abs(triggerEnd - triggerStart) / triggerShift);
            }
        }

        #endregion

        #region Comms Companion 4.7

        /// <summary>
        /// Resets the status event before the worker starts, so waiters only wake on a status that
        /// arrives after polling begins.
        /// </summary>
        protected void StartTimer()
        {
            if (null != m_Xcd)
            {
                m_XcdStatusUpdated.Reset(); // Reset because this is the first time we've polled a status message
                m_Xcd.StartWorkerThread();
            }
        }

        /// <summary>
        /// Leaves the event set after stopping, so any WaitOne in WaitForMacroToEnd or StartMacro
        /// returns at once.
        /// </summary>
        protected void StopTimer()
        {
            if (null != m_Xcd)
            {
                m_Xcd.StopWorkerThread();
                m_XcdStatusUpdated.Set(); // Only needs to be set because the polling thread
                // has stopped and we don't want any code to wait on XcdStatusUpdated as no new
                // updates cannot be provided
            }
        }

        /// <summary>
        /// Called by the instrument's worker thread for each poll reply; it only stores the status
        /// and hands the heavier work to the thread pool so polling continues.
        /// </summary>
        private void XCD_NewData(object sender, NewDataEventArgs e)
        {
            // This method executes on the polling thread
            try
            {
                // Results that are not an XcdStatus are ignored, and no tick is queued for them.
                XcdStatus xcdStatus = e.Results.FirstOrDefault() as XcdStatus; // There should only be zero or one XcdStatuses in the returned Shares
                if (null != xcdStatus)
                {
                    XcdStatus = xcdStatus;

                    // TimerTick skips a tick if the previous one is still running.
                    ThreadPool.QueueUserWorkItem(TimerTick); // Do the Parameters on another thread while the polling thread polls the controller again
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Positioner NewData() exception: {0}", ex.Message);
                OnDeviceErrorOccurred(ex);
            }
        }

        /// <summary>
        /// Converts the latest poll status into per-axis position, speed and error values, marks
        /// axes whose move has finished and raises NewValues every tick and SetPointReached when
        /// any axis newly stops.
        /// </summary>
        protected void TimerTick(Object stateInfo)
        {
            if (Monitor.TryEnter(m_TimerLock)) // If a stray poll arrives while updating, then ignore it, because there's a new one on the way
            {
                try
                {
                    EParamAxis[] aeParamAxis = (EParamAxis[])Enum.GetValues(typeof(EParamAxis));

                    bool bAnAxisStopped = false;
                    // Sized by the parameter count, which equals the number of EParamAxis values.
                    AxisStatus[] axisStatus = new AxisStatus[m_Parameters.Count];
                    foreach (EParamAxis eParamAxis in aeParamAxis)
                    {
                        axisStatus[(int)eParamAxis] = GetAxisStatus(eParamAxis);
                    }

                    foreach ( EParamAxis eParamAxis in aeParamAxis )
                    {
                        int indexOfAxis = (int)eParamAxis;
                        AxisParameter parameter = (AxisParameter)m_Parameters[indexOfAxis];
                        // Locks the parameter so its value dictionary and reached state are
                        // updated together.
                        lock(parameter)
                        {
                            m_AxisValues[indexOfAxis]["Position"] =  FromCounts(axisStatus[indexOfAxis].Position);
                            m_AxisValues[indexOfAxis]["Speed"] =  FromCounts(axisStatus[indexOfAxis].Speed);
                            m_AxisValues[indexOfAxis]["Error"] =  FromCounts(axisStatus[indexOfAxis].Error);
                            parameter.ErrorMessage = axisStatus[indexOfAxis].ErrorMessage;

                            // An axis counts as newly arrived only once: after
                            // SetPointHasNowBeenReached, IsAtSetPoint is true until a new set
                            // point is applied.
                            if (!parameter.IsAtSetPoint && axisStatus[indexOfAxis].Stopped)
                            {
                                parameter.SetPointHasNowBeenReached();
                                bAnAxisStopped = true;
                            }
                        }
                    }
                    // Raised every tick, even when no value changed.
                    OnNewValues(EventArgs.Empty);
                    if ( bAnAxisStopped )
                    {
                        OnSetPointReached(EventArgs.Empty);
                    }

                    // Runs on ticks 0, 10, 20 and so on, because the counter increments after each
                    // tick including failed ones.
                    if ( 0 == m_nTickCounter % STATUS_CHECK_PERIOD )
                    {
                        CheckStatus(); // Check for a change to the Electrometer Model
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Positioner TimerTick() exception: {0}", ex.Message);
                    Console.WriteLine("Positioner TimerTick() Disconnecting");
                    OnDeviceErrorOccurred(ex);
                    // A failed tick drops the connection; the error has already been reported to
                    // DeviceErrorOccurred.
                    Disconnect();
                    // Timer Callback cannot pass exceptions back to the thread that created it
                }
                finally
                {
                    Monitor.Exit(m_TimerLock);
                    // Incremented after releasing the lock; a tick skipped by TryEnter does not
                    // increment it.
                    ++m_nTickCounter;
                }
            }
        }

        /// <summary>
        /// Re-reads the electrometer detect lines so a model change is noticed while connected.
        /// </summary>
        private void CheckStatus()
        {
            m_Settings.ElectrometerModel = GetElectrometerModel();
        }


        // Eliminate need to store return-value which may be null, within shared state
        private XcdStatus XcdStatus
        {
            get
            {
                XcdStatus answer;
                lock ( m_XcdStatusLock )
                {
                    answer = m_XcdStatus;
                }
                return answer;
            }
            // Storing a status pulses m_XcdStatusUpdated: waiters blocked in WaitOne at that
            // moment are released, and the event is reset before the lock is released.
            set
            {
                lock ( m_XcdStatusLock )
                {
                    m_XcdStatus = value;
                    m_XcdStatusUpdated.Set(); // Indicates to state consumers that new information is available

                    // May be racy but works in practise
                    // This should allow the state consumers an opportunity
                    // to process the signal & therefore complete their tasks
                    // before the polling loop begins and resets the signal
                    Thread.Sleep( 0 );

                    m_XcdStatusUpdated.Reset(); // Indicates that the state consumer task can now wait
                }
            }
        }


        /// <summary>
        /// Builds one axis's status from the cached poll result; without a connection or status it
        /// reports all zeros with Stopped true.
        /// </summary>
        private AxisStatus GetAxisStatus(EParamAxis axis)
        {
            AxisStatus axisStatus;
            EChannel eChannel = GetControllerAxis(axis);
            axisStatus.Position = 0;
            axisStatus.Speed = 0;
            axisStatus.Error = 0;
            // Default when no data is available; it is overwritten below once a status for the
            // axis is read.
            axisStatus.Stopped = true;
            axisStatus.ErrorMessage = "";
            XcdStatus xcdStatus = XcdStatus;
            // Reads the cached status once into a local so the whole check uses one snapshot.
            if ( IsConnected && null != xcdStatus )
            {
                try
                {
                    XcdAxisStatus xcdAxisStatus = xcdStatus[eChannel];
                    axisStatus.Position = xcdAxisStatus.Parameters[EParamID.FeedbackPosition];
                    axisStatus.Speed = xcdAxisStatus.Parameters[EParamID.FeedbackVelocty];
                    axisStatus.Error = (int)xcdAxisStatus.Parameters[EParamID.PositionError];
                    axisStatus.Stopped = false;
                    axisStatus.ErrorMessage = "";
                    // A macro error reports its message and program address, and leaves Stopped
                    // false.
                    if(xcdAxisStatus.ProgramStatus.ErrorCode != EErrorCode.ProgramRunning && xcdAxisStatus.ProgramStatus.ErrorCode != EErrorCode.ProgramFinished)
                    {
                            axisStatus.ErrorMessage = "Macro Error: " + GetErrorMessage(xcdAxisStatus.ProgramStatus.ErrorCode);
                            axisStatus.ErrorMessage += string.Format(" at address {0}", xcdAxisStatus.ProgramStatus.ProgramLine );
                    }
                    else
                    {
                        // Check for position complete
                        if ( -1 == (int)xcdAxisStatus.Parameters[EParamID.UserVariable19] ) // End-Of-Macro normal condition
                        {
                            // The axis is reported stopped only after the routine variable has
                            // read -1 (ERoutine.Waiting) on five consecutive polls, so a brief
                            // idle value does not end a move early.
                            Interlocked.Increment(ref m_aiSetPointReachedCount[(int)axis]);
                            if (m_aiSetPointReachedCount[(int)axis] >= 5)
                            {
                                axisStatus.Stopped = true;
                            }
                        }
                        else
                        {
                            // Any other routine value means a routine is still running, so the run
                            // of consecutive finished polls starts again.
                            m_aiSetPointReachedCount[(int)axis] = 0;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("GetAxisStatus error: {0}", ex.Message);
                }
            }
            // An exception while reading is logged and returns whatever fields were set before it.
            return axisStatus;
        }

        /// <summary>
        /// Stops the program and kills motion, waits up to about one second, in 50 ms steps, for
        /// the servo to report inactive, then disables the axis whether or not it did.
        /// </summary>
        private void Abort( EChannel axis )
        {
            m_Xcd.SendCommand(new StopProgram(axis));
            m_Xcd.SendCommand(new Kill(axis));

            Stopwatch sw = Stopwatch.StartNew();
            bool bInactive = false;
            // Also ends early when the link is down or no status has been received.
            while ( ! bInactive && sw.ElapsedMilliseconds < 1000 )
            {
                if ( ! IsConnected || null == XcdStatus )
                {
                    bInactive = true;
                }
                else
                {
                    try
                    {
                        XcdAxisStatus xcdAxisStatus = XcdStatus[ axis ];
                        bInactive = ! xcdAxisStatus.Status.ServoActive;
                    }
                    catch ( Exception ex )
                    {
                        Console.WriteLine( "GetAxisStatus error: {0}", ex.Message );
                    }
                }
                System.Threading.Thread.Sleep( 50 );
            }
            // Disable is sent even after the one-second wait expires.
            m_Xcd.SendCommand( new Disable( axis ) );            
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Converts metres to controller counts at COUNTS_PER_M (1000), e.g. 0.025 m gives 25
        /// counts; FromCounts divides back.
        /// </summary>
        public static double ToCounts( double value ) { return value * COUNTS_PER_M; }

        public static double FromCounts( double value ) { return value / COUNTS_PER_M; }

        /// <summary>
        /// The I/O lines use negative logic: enabled writes 0.0 and disabled writes 1.0, matching
        /// IO_LOGIC_TRUE and IO_LOGIC_FALSE.
        /// </summary>
        private static double GetLogicValue(bool enabled)
        {
            return enabled ? 0.0 : 1.0;
        }

        /// <summary>
        /// Maps a positioner axis to its controller channel; any value outside X, Y and Z throws.
        /// </summary>
        private static EChannel GetControllerAxis(EParamAxis axis)
        {
            EChannel answer = EChannel.X;
            switch (axis)
            {
                case EParamAxis.X:
                    answer = EChannel.X;
                    break;
                case EParamAxis.Y:
                    answer = EChannel.Y;
                    break;
                case EParamAxis.Z:
                    answer = EChannel.Z;
                    break;
                default:
                    throw new ArgumentException("Invalid Axis");
            }

            return answer;
        }

        /// <summary>
        /// Inverse of GetControllerAxis; the CPU channel or any other non-axis channel throws.
        /// </summary>
        private static EParamAxis GetParamAxis(EChannel axis)
        {
            EParamAxis answer = EParamAxis.X;

            switch (axis)
            {
                case EChannel.X:
                    answer = EParamAxis.X;
                    break;
                case EChannel.Y:
                    answer = EParamAxis.Y;
                    break;
                case EChannel.Z:
                    answer = EParamAxis.Z;
                    break;
                default:
                    throw new ArgumentException("Invalid Axis");
            }

            return answer;
        }

        /// <summary>
        /// Turns a macro error code into a user-facing message; ProgramRunning maps to an empty
        /// string and codes not listed fall back to the enum name.
        /// </summary>
        private static string GetErrorMessage(EErrorCode eErrorCode)
        {
            string errorMessage = "";
            switch (eErrorCode)
            {
                case EErrorCode.ProgramNotExecuted:
                    errorMessage = "Macro has not been loaded in the axis.";
                    break;
                case EErrorCode.ProgramRunning:
                    break;
                case EErrorCode.ProgramFinished:
                    errorMessage = "End of Macro reached.";
                    break;
                case EErrorCode.ProgramTerminated:
                    errorMessage = "The Macro has been terminated";
                    break;
                case EErrorCode.PositionError:
                    errorMessage = "The position error is too large.";
                    break;
                case EErrorCode.SoftwareLimitSwitch:
                    errorMessage = "The position coordinate is outside the valid range.";
                    break;
                case EErrorCode.HardwareLimitSwitch:
                    errorMessage = "Limit switch activated.";
                    break;
                case EErrorCode.Emergency:
                    errorMessage = "Emergency Stop activated.";
                    break;
                case EErrorCode.MotorNotConnected:
                    errorMessage = "Motor is not connected.";
                    break;
                case EErrorCode.EncoderError:
                    errorMessage = "Encoder fault.";
                    break;
                case EErrorCode.MotionTimeout:
                    errorMessage = "The Motion took too long to complete.";
                    break;
                case EErrorCode.OperationFailure:
                    errorMessage = "Homing or Calibration failed.";
                    break;
                case EErrorCode.AinOverVoltage:
                    errorMessage = "Analog Input Overvoltage on power transistors";
                    break;
                case EErrorCode.AinOverCurrent:
                    errorMessage = "Analog Input Overcurrent in supply circuit (Limits 0-8 A, Dwell 1 ms)";
                    break;
                case EErrorCode.AinOverVoltage2:
                    errorMessage = "Analog Input Voltage out of range (Limits 21.5-26.5 V, Dwell 1 ms)";
                    break;
                case EErrorCode.MoveQueueFull:
                    errorMessage = "Movement Queue is full.";
                    break;
                case EErrorCode.MathematicalError:
                    errorMessage = "Error occurred in expression calculation.";
                    break;
                case EErrorCode.UnsupportedMethod:
                    errorMessage = "Unsupported method in special operation (homing or calibration)";
                    break;
                case EErrorCode.Timeout:
                    errorMessage = "Timeout in special operation (homing or calibration)";
                    break;
                default:
                    errorMessage = eErrorCode.ToString();
                    break;
            }

            return errorMessage;
        }
        #endregion

        #region Functions

        /// <summary>
        /// Reads the home flag of all three axes in one batch and reports true only if each reads
        /// exactly 1.0.
        /// </summary>
        public bool IsHomingDone
        {
            get
            {
                // Starts true, so when disconnected or when the reply count differs from the
                // request count the result stays true; only an exception makes it false.
                bool bIsHomingDone = true;
                try
                {
                    lock (m_commsLock)
                    {
                        if (IsConnected)
                        {
                            CommandXCDBase[] commands = new CommandXCDBase[] {
                            new Command.Report32( EChannel.X, EParamID.FlagHome ),
                            new Command.Report32( EChannel.Y, EParamID.FlagHome ),
                            new Command.Report32( EChannel.Z, EParamID.FlagHome )
                        };
                            ResponseXCDBase[] arrayResponse = m_Xcd.SendCommand(commands);
                            if (null != arrayResponse && arrayResponse.Length == commands.Length)
                            {
                                bIsHomingDone = true;
                                foreach (ResponseXCDBase response in arrayResponse)
                                {
                                    Response.Report32 report32 = (Response.Report32)response;
                                    bIsHomingDone &= (1.0f == report32.GetFloat(0));
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("IsHomingDone error: {0}", ex.Message);
                    bIsHomingDone = false;
                }
                return bIsHomingDone;
            }
        }

        /// <summary>
        /// Homes Z, then Y, then X, reads each axis's reported initial position, clips it to the
        /// parameter's limits and moves each axis there, all under the comms lock with one shared
        /// timeout.
        /// </summary>
        public void DoHoming()
        {
            try
            {
                lock (m_commsLock)
                {
                    // The time needed to move a 2m axis at 1mm/s is enough to prevent the homing
                    // process from falsly timing out.
                    int timeout = (int)(COUNTS_PER_M * (2.0 + 0.1 / m_Settings.Speed));
                    if (IsConnected)
                    {
                        // Velocity is set on all three axes before any routine runs, so homing and
                        // the following moves use the current speed setting.
                        SetParamFloat(EChannel.X, EParamID.Velocity, ToCounts(m_Settings.Speed));
                        SetParamFloat(EChannel.Y, EParamID.Velocity, ToCounts(m_Settings.Speed));
                        SetParamFloat(EChannel.Z, EParamID.Velocity, ToCounts(m_Settings.Speed));

                        // Home Z axis first to avoid possibility
                        // of knocking something on an adjacent axis
                        RunMacroWithTimeout(EChannel.Z, ERoutine.Home, timeout);

                        // Read back the Z axis homed position
                        double zInitialPos = FromCounts(GetParamFloat(EChannel.Z, EParamID.UserVariable06));

                        // Home Y axis next to avoid possibility of knocking
                        // anything on the X axis
                        RunMacroWithTimeout(EChannel.Y, ERoutine.Home, timeout);

                        // Read back the Y axis homed position
                        double yInitialPos = FromCounts(GetParamFloat(EChannel.Y, EParamID.UserVariable06));

                        // Home the X axis last
                        RunMacroWithTimeout(EChannel.X, ERoutine.Home, timeout);

                        // Read back the X axis homed position
                        double xInitialPos = FromCounts(GetParamFloat(EChannel.X, EParamID.UserVariable06));

                        // Clip the initial positions to the range of the corresponding positioner parameter
                        xInitialPos = ((AxisParameter)m_Parameters[(int)EParamAxis.X]).LimitSetpoint(xInitialPos);
                        yInitialPos = ((AxisParameter)m_Parameters[(int)EParamAxis.Y]).LimitSetpoint(yInitialPos);
                        zInitialPos = ((AxisParameter)m_Parameters[(int)EParamAxis.Z]).LimitSetpoint(zInitialPos);

                        // Move Axes to the Initial position
                        RunMacroWithTimeout(EChannel.X, ERoutine.Move, timeout,
                            ToCounts(xInitialPos),
                            0);

                        // Each move passes two arguments, filling the TargetPosition and
                        // TriggerMode slots, so these moves run with triggering off regardless of
                        // the current trigger mode.
                        RunMacroWithTimeout(EChannel.Y, ERoutine.Move, timeout,
                            ToCounts(yInitialPos),
                            0);


                        RunMacroWithTimeout(EChannel.Z, ERoutine.Move, timeout,
                            ToCounts(zInitialPos),
                            0);


                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a macro error or timeout from RunMacroWithTimeout,
                // reaches the caller as a user message with the inner message appended.
                throw new DeviceUserMsgException(string.Format("Failed to perform homing routine:{0}{1}", Environment.NewLine, ex.Message), ex);
            }
        }

        /// <summary>
        /// Reads one user or system variable from an axis as a float; callers already hold
        /// m_commsLock.
        /// </summary>
        private double GetParamFloat(EChannel channel, EParamID param)
        {
            CommandXCDBase commandRead32 = new Command.Report32(channel, new[] { param });
            Response.Report32 response = (Response.Report32)m_Xcd.SendCommand(commandRead32);
            return response.GetFloat(0);
        }

        /// <summary>
        /// Writes one variable on an axis; like GetParamFloat it takes no lock of its own.
        /// </summary>
        private void SetParamFloat(EChannel channel, EParamID param, double value)
        {
            CommandXCDBase commandAssign = new Assign32(channel, param, value);
            m_Xcd.SendCommand(commandAssign);
        }

        /// <summary>
        /// Makes sure the axis script is running, copies up to five arguments into user variables
        /// 00 to 04, then writes the routine number and a fresh sequence number, which the macro
        /// and WaitForMacroToEnd use to tell this run from earlier ones.
        /// </summary>
        private void RunMacro(EChannel axis, ERoutine routine, params double[] parameters)
        {
            // If the macro isnt already RUNNING, START the Macro
            StartMacro(axis);

            List<CommandXCDBase> commands = new List<CommandXCDBase>();
            // Arguments go to consecutive user variables by incrementing the enum, so this relies
            // on UserVariable00 to UserVariable04 being consecutive values.
            EParamID param = EParamID.UserVariable00;
            foreach (double higherArg in parameters)
            {
                double arg = (double)higherArg;
                // The check runs before each assignment, so the sixth argument throws before
                // anything has been sent.
                if (EParamID.UserVariable04 < param)
                {
                    throw new DeviceErrorException("Too many parameters for subroutine");
                }
                commands.Add(new Assign32(axis, param, arg));
                ++param;
            }
            if (commands.Count > 0)
            {
                m_Xcd.SendCommand(commands.ToArray());
            }

            // Sequence Number
            m_nSequenceNumber = m_nSequenceNumber > 1000000 ? 1000 : m_nSequenceNumber + 1;
            // The sequence number runs from 1001 upward and returns to 1000 once it passes
            // 1000000.
            commands.Clear();
            // Routine number and sequence number are sent together, after the arguments, so the
            // arguments are already in place when the routine is selected.
            commands.Add(new Assign32(axis, EParamID.UserVariable19, (double)routine));
            commands.Add(new Assign32(axis, EParamID.UserVariable16, (double)m_nSequenceNumber));
            m_Xcd.SendCommand(commands.ToArray());
        }

        /// <summary>
        /// Runs a routine and waits for it to finish; a macro error or a timeout aborts the axis
        /// and throws a DeviceErrorException naming the routine.
        /// </summary>
        private void RunMacroWithTimeout(EChannel axis, ERoutine routine, int milliseconds, params double[] parameters)
        {
            bool bCompleted = true;
            RunMacro(axis, routine, parameters);
            if( ! WaitForMacroToEnd( axis, milliseconds ) )
            {
                bCompleted = false;
            }
            // The error code is checked first, so a run that timed out with a macro error reports
            // the error code rather than the timeout.
            EErrorCode eErrorCode = GetErrorCode( axis );
            if ( EErrorCode.ProgramRunning != eErrorCode && EErrorCode.ProgramFinished != eErrorCode )
            {
                Abort( axis );
                throw new DeviceErrorException( string.Format( "Macro '{0}' failed with error code '{1}'", routine, eErrorCode ) );
            }

            // A timeout with no error code still aborts the axis.
            if ( ! bCompleted )
            {
                Abort( axis );
                throw new DeviceErrorException( string.Format( "Macro '{0}' did not end", routine ) );
            }
        }

        /// <summary>
        /// Returns the cached macro error code for an axis; when no status is available the
        /// exception is logged and ProgramRunning is returned, which callers treat as no error.
        /// </summary>
        private EErrorCode GetErrorCode(EChannel axis)
        {
            EErrorCode eErrorCode = EErrorCode.ProgramRunning; // Assume OK while waiting for a new response
            try
            {

                XcdAxisStatus xcdAxisStatus = XcdStatus[axis];
                eErrorCode = xcdAxisStatus.ProgramStatus.ErrorCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine("GetErrorCode error: {0}", ex.Message);
            }
            return eErrorCode;
        }

        /// <summary>
        /// Waits on status pulses until a status carrying the current sequence number shows the
        /// routine variable at -1 (true) or a macro error (false), or until the time runs out
        /// (false).
        /// </summary>
        private bool WaitForMacroToEnd(EChannel axis, int milliseconds)
        {
            bool bAxisCompletedMove = false;

            Stopwatch sw = Stopwatch.StartNew();

            bool bTimeout = false;
            while (!bTimeout)
            {
                // Calculate the remaining time before timing out
                int timeLeft = milliseconds - (int)sw.ElapsedMilliseconds;
                if (milliseconds < 1)
                {
                    // This is a special case for angular positioner where
                    // homing is disabled and there is no pre-determined max
                    // travel time for finding the Z datum.
                    timeLeft = 0;
                }
                else if (timeLeft < 1)
                {
                    // Once the deadline has passed the wait is clamped to 1 ms, so the final
                    // WaitOne returns false and ends the loop.
                    timeLeft = 1;
                }

                // Wait for new data or for the time remaining before declaring a timeout
                if (m_XcdStatusUpdated.WaitOne(timeLeft))
                {
                    Console.WriteLine("WaitForMacroToEnd: new XcdStatus {0}", sw.ElapsedMilliseconds);
                    try
                    {
                        XcdAxisStatus xcdAxisStatus = XcdStatus[axis];
                        // Statuses still carrying an older sequence number are ignored, so a -1
                        // left over from the previous routine cannot end this wait early.
                        if ( m_nSequenceNumber == (int)xcdAxisStatus.Parameters[EParamID.UserVariable16] )
                        {
                            if ( xcdAxisStatus.ProgramStatus.ErrorCode != EErrorCode.ProgramRunning
                                && xcdAxisStatus.ProgramStatus.ErrorCode != EErrorCode.ProgramFinished )
                            {
                                bAxisCompletedMove = false;
                                // A macro error ends the wait at once with false;
                                // RunMacroWithTimeout then reads the error code and aborts.
                                break;
                            }
                            else if ( -1 == (int)xcdAxisStatus.Parameters[EParamID.UserVariable19] )
                            {
                                // Normal condition for End-of-Macro
                                bAxisCompletedMove = true;
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine( "GetAxisStatus error: {0}", ex.Message );
                    }
                }
                else
                {
                    // The loop only times out when no status pulse arrives within the remaining
                    // time; pulses that do not match keep it looping.
                    bTimeout = true;
                }
            }
            sw.Stop();

            return bAxisCompletedMove;
        }

        /// <summary>
        /// Sends the Halt routine to every axis, waits 500 ms, then aborts any axis whose servo is
        /// still active; the first abort failure is thrown after all axes have been tried.
        /// </summary>
        public void Halt()
        {
            try
            {
                if (IsConnected)
                {
                    EChannel[] allAxes = new EChannel[] { EChannel.X, EChannel.Y, EChannel.Z };

                    Exception exception = null;
                    lock (m_commsLock)
                    {
                        if ( null != m_Xcd )
                        {
                            foreach (EChannel axis in allAxes)
                            {
                                try
                                {
                                    // A failure to send Halt on one axis is logged and does not
                                    // stop the other axes from being halted.
                                    RunMacro(axis, ERoutine.Halt);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("Failed to stop the motion on the {0} Axis: {1}", axis, ex.Message);
                                }
                            }
                        }
                        // Gives the Halt routines time to act, and a poll time to report servo
                        // state, before the servo check below.
                        Thread.Sleep(500);

                        foreach (EChannel axis in allAxes)
                        {
                            // Abort the axis only while its servo is still active
                            try
                            {
                                if ( XcdStatus[axis].Status.ServoActive )
                                {
                                    Abort( axis );
                                }
                            }
                            catch ( Exception ex )
                            {
                                // Only the first failure is kept; later axes are still aborted.
                                if ( null == exception )
                                {
                                    exception = new DeviceErrorException( string.Format( "Failed to stop the motor on the {0} Axis.", axis ), ex );
                                }
                            }
                        }
                    }
                    if ( null != exception )
                    {
                        throw exception;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DeviceUserMsgException(string.Format("Failed to Halt motion:{0}{1}", Environment.NewLine, ex.Message), ex);
            }
        }

        /// <summary>
        /// Reads the detect input on Y then X; a reading of 0.0 is an active line, Y ends up in bit
        /// 1 and X in bit 0.
        /// </summary>
        private EElectrometerModel GetElectrometerModel()
        {
            EElectrometerModel eElectrometerModel = EElectrometerModel.None;
            int data = 0;
            CommandXCDBase[] commands = new CommandXCDBase[] {
                new Command.Report32( EChannel.Y, EParamID.Io1 ),
                new Command.Report32( EChannel.X, EParamID.Io1 )
            };
            lock (m_commsLock)
            {
                if (IsConnected || m_bInitialising)
                {

                    ResponseXCDBase[] arrayResponse = m_Xcd.SendCommand(commands);
                    if (null != arrayResponse && arrayResponse.Length == commands.Length)
                    {
                        foreach (ResponseXCDBase response in arrayResponse)
                        {
                            Response.Report32 report32 = (Response.Report32)response;
                            // Shifting before each read makes the first reply (Y) the high bit: Y
                            // active and X inactive gives 2, Standard; both active gives 3, which
                            // maps to Unknown.
                            data <<= 1;
                            if (report32.GetFloat(0) == 0.0)
                            {
                                data |= 1;
                            }
                        }
                    }
                }
            }

            // When disconnected and not initialising, data stays 0 and the model is None.
            switch ((EElectrometerDetectBits)(data & 3))
            {
                case EElectrometerDetectBits.None:
                    eElectrometerModel = EElectrometerModel.None;
                    break;
                case EElectrometerDetectBits.HighSpeed:
                    eElectrometerModel = EElectrometerModel.HighSpeed;
                    break;
                case EElectrometerDetectBits.Standard:
                    eElectrometerModel = EElectrometerModel.Standard;
                    break;
                case EElectrometerDetectBits.Error:
                    eElectrometerModel = EElectrometerModel.Unknown;
                    break;
            }

            return eElectrometerModel;
        }


        /// <summary>
        /// Reads the gain input on Z, Y and X in that order into bits 2, 1 and 0, active low; for
        /// example Z and Y active with X inactive gives 6, which is x1000.
        /// </summary>
        private EElectrometerGain GetElectrometerGain()
        {
            EElectrometerGain eElectrometerGain = ScanDevices.EElectrometerGain.x1;
            int data = 0;
            CommandXCDBase[] commands = new CommandXCDBase[] {
                new Command.Report32( EChannel.Z, EParamID.Io3 ),
                new Command.Report32( EChannel.Y, EParamID.Io3 ),
                new Command.Report32( EChannel.X, EParamID.Io3 )
            };
            lock (m_commsLock)
            {
                if (IsConnected || m_bInitialising)
                {

                    ResponseXCDBase[] arrayResponse = m_Xcd.SendCommand(commands);
                    if (null != arrayResponse && arrayResponse.Length == commands.Length)
                    {
                        foreach (ResponseXCDBase response in arrayResponse)
                        {
                            Response.Report32 report32 = (Response.Report32)response;
                            data <<= 1;
                            if (report32.GetFloat(0) == 0.0)
                            {
                                data |= 1;
                            }
                        }
                    }
                }
            }

            // Patterns 1, 2 and 3 match no gain and fall back to x1, as does a failed or short
            // reply.
            switch ((EElectrometerGainBits)data)
            {
                case EElectrometerGainBits.x1:
                    eElectrometerGain = ScanDevices.EElectrometerGain.x1;
                    break;
                case EElectrometerGainBits.x10:
                    eElectrometerGain = ScanDevices.EElectrometerGain.x10;
                    break;
                case EElectrometerGainBits.x100:
                    eElectrometerGain = ScanDevices.EElectrometerGain.x100;
                    break;
                case EElectrometerGainBits.x1000:
                    eElectrometerGain = ScanDevices.EElectrometerGain.x1000;
                    break;
                case EElectrometerGainBits.x10000:
                    eElectrometerGain = ScanDevices.EElectrometerGain.x10000;
                    break;
                default:
                    eElectrometerGain = ScanDevices.EElectrometerGain.x1;
                    break;
            }

            return eElectrometerGain;
        }

        /// <summary>
        /// Writes a gain as three negative-logic lines: bit 2 to Z, bit 1 to Y and bit 0 to X; x100
        /// (5) writes 0.0 to Z, 1.0 to Y and 0.0 to X.
        /// </summary>
        private void SetElectrometerGain(ScanDevices.EElectrometerGain gain)
        {
            EElectrometerGainBits data = EElectrometerGainBits.x1;
            switch ( gain )
            {
                case ScanDevices.EElectrometerGain.x1:
                    data = EElectrometerGainBits.x1;
                    break;
                case ScanDevices.EElectrometerGain.x10:
                    data = EElectrometerGainBits.x10;
                    break;
                case ScanDevices.EElectrometerGain.x100:
                    data = EElectrometerGainBits.x100;
                    break;
                case ScanDevices.EElectrometerGain.x1000:
                    data = EElectrometerGainBits.x1000;
                    break;
                case ScanDevices.EElectrometerGain.x10000:
                    data = EElectrometerGainBits.x10000;
                    break;
                default:
                    throw new ArgumentException();
            }

            lock (m_commsLock)
            {
                if (IsConnected)
                {
                    // The three writes go out as one batch; nothing is sent when disconnected.
                    int intData = (int)data;
                    CommandXCDBase[] arrayCommand = new CommandXCDBase[] {
                        new Assign32( EChannel.Z, EParamID.Io3, GetLogicValue( 1 == (1 & (intData >> 2 ) ) ) ),
                        new Assign32( EChannel.Y, EParamID.Io3, GetLogicValue( 1 == (1 & (intData >> 1 ) ) ) ),
                        new Assign32( EChannel.X, EParamID.Io3, GetLogicValue( 1 == (1 & (intData ) ) ) ),
                    };
                    m_Xcd.SendCommand(arrayCommand);
                }
            }
        }

        /// <summary>
        /// The laser line is X's second I/O; a reading of 0.0 means enabled.
        /// </summary>
        private bool GetLaserEnabled()
        {
            bool bLaserEnabled = false;

            lock (m_commsLock)
            {
                if (IsConnected || m_bInitialising)
                {
                    CommandXCDBase commandRead32 = new Command.Report32(EChannel.X, new[] { EParamID.Io2 });
                    ResponseXCDBase response = m_Xcd.SendCommand(commandRead32);
                    Response.Report32 report32 = (Response.Report32)response;
                    // Negative logic: 0.0 reads as enabled, any other value as disabled.
                    bLaserEnabled = (0.0 == report32.GetFloat(0));
                }
            }

            return bLaserEnabled;
        }

        private void SetLaserEnabled(bool enabled)
        {
            lock (m_commsLock)
            {
                if (IsConnected)
                {
                    double logicValue = GetLogicValue(enabled);
                    CommandXCDBase commandAssign = new Assign32(EChannel.X, EParamID.Io2, logicValue);
                    m_Xcd.SendCommand(commandAssign);
                }
            }
        }

        /// <summary>
        /// Same as GetLaserEnabled but on Y's second I/O line.
        /// </summary>
        private bool GetPiezoEnabled()
        {
            bool bPiezoEnabled = false;

            lock (m_commsLock)
            {
                if (IsConnected || m_bInitialising)
                {

                    CommandXCDBase commandRead32 = new Command.Report32(EChannel.Y, new[] { EParamID.Io2 });
                    ResponseXCDBase response = m_Xcd.SendCommand(commandRead32);
                    Response.Report32 report32 = (Response.Report32)response;
                    bPiezoEnabled = (0.0 == report32.GetFloat(0));
                }
            }

            return bPiezoEnabled;
        }

        private void SetPiezoEnabled(bool enabled)
        {
            lock (m_commsLock)
            {
                if (IsConnected)
                {
                    double logicValue = GetLogicValue(enabled);
                    CommandXCDBase commandAssign = new Assign32(EChannel.Y, EParamID.Io2, logicValue);
                    m_Xcd.SendCommand(commandAssign);
                }
            }
        }


        /// <summary>
        /// Prefers the CPU serial number, falls back to the MAC address of the configured IP, then
        /// to a fixed number; returns 0 when disconnected.
        /// </summary>
        public UInt64 GetUnitID()
        {
            UInt64 answer = 0;

            try
            {
                lock (m_commsLock)
                {
                    if (IsConnected)
                    {
                        // Use serial number from CPU instead of MAC address. Assumption is that SSN is unique per
                        // positioner and corresponds to positioner identification number, whereas MAC is unique to
                        // communications module (i.e. not to the positioner assembly).
                        CommandXCDBase commandVersion = new GetVersion(EChannel.CPU);
                        XcdVersion version = m_Xcd.SendCommand(commandVersion) as XcdVersion;
                        answer = version.Serial;

                        if (answer == 0)
                        {
                            PhysicalAddress oPhysicalAddr = NetworkUtils.GetMacAddress(m_Settings.IPAddress);
                            byte[] arrayPhysicalAddr = oPhysicalAddr.GetAddressBytes();
                            answer = 0;
                            for (int i = 0; i < arrayPhysicalAddr.Length; ++i)
                            {
                                // Packs the MAC bytes most-significant first; bytes 0x01, 0x02
                                // would give 0x0102.
                                answer = (answer << 8) + arrayPhysicalAddr[i];
                            }
                        }

                        if (answer == 0)
                        {
                            // Use a fixed identifying number for the XCD positioner.
                            answer = 0x39A0C27F;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Positioner - Error getting Unit ID: {0}", ex.Message);
            }

            // On an exception the error is logged and the value reached before it is returned,
            // which is 0 if the serial request failed.
            return answer;
        }

        /// <summary>
        /// Returns the licence bytes from the CPU, or an empty array when disconnected, when the
        /// reply is of another type or when the request fails.
        /// </summary>
        public byte[] GetLicenseData()
        {
            byte[] answer = new byte[0];
            try
            {
                lock (m_commsLock)
                {
                    if (IsConnected)
                    {
                        CommandXCDBase commandGetLicenceData = new GenericCommand(EChannel.CPU, ECommandId.GetLicence);
                        LicenceData licenceData = m_Xcd.SendCommand(commandGetLicenceData) as LicenceData;
                        if (null != licenceData)
                        {
                            answer = licenceData.Values;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Positioner - Error getting License Data: {0}", ex.Message);
            }

            return answer;
        }

        /// <summary>
        /// Unlike GetLicenseData, a write failure is thrown to the caller as a user message; when
        /// disconnected nothing is sent and no error is raised.
        /// </summary>
        public void StoreLicenseData(byte[] LicenseData)
        {
            try
            {
                lock (m_commsLock)
                {
                    if (IsConnected)
                    {
                        CommandXCDBase commandSetLicence = new SetLicence(LicenseData);
                        m_Xcd.SendCommand(commandSetLicence);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DeviceUserMsgException("Failed to write License Data:\n" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Runs the tuning routine on one axis with a 60 s limit and returns six result variables
        /// as doubles; an empty array is returned when disconnected.
        /// </summary>
        public double[] RunTuningTest(EParamAxis eAxis, double low, double high, double rampDistance, int cycles, int direction)
        {
            double[] answer = new double[0];
            EChannel eChannel = GetControllerAxis(eAxis);

            if (IsConnected)
            {
                lock (m_commsLock)
                {
                    CommandXCDBase commandAssign = new Assign32(eChannel, EParamID.Velocity, ToCounts(m_Settings.Speed));
                    m_Xcd.SendCommand(commandAssign);

                    // These five values fill user variables 00 to 04 as given; unlike set-point
                    // moves they are not converted with ToCounts.
                    double[] args = new double[] { low, high, rampDistance, cycles, direction };
                    RunMacroWithTimeout(eChannel, ERoutine.Tuning, 60000, args);

                    CommandXCDBase commandRead32 = new Command.Report32(eChannel, new[] { EParamID.UserVariable05, EParamID.UserVariable06, EParamID.UserVariable10, EParamID.UserVariable11, EParamID.UserVariable13, EParamID.UserVariable14 });
                    Response.Report32 response = (Response.Report32)m_Xcd.SendCommand(commandRead32);
                    // The result order follows the request: user variables 05, 06, 10, 11, 13 and
                    // 14.
                    answer = response.AsFloat.Select(x => (double)x).ToArray<double>();
                }
            }

            return answer;
        }


        #endregion

        #region DeivceErrorOccurred

        /// <summary>
        /// Raised by XCD_NewData and TimerTick on background threads.
        /// </summary>
        public event EventHandler<DeviceErrorEventArgs> DeviceErrorOccurred;

        private void OnDeviceErrorOccurred(DeviceErrorEventArgs e)
        {
            if (null != DeviceErrorOccurred )
            {
                DeviceErrorOccurred(this, e);
            }
        }

        private void OnDeviceErrorOccurred(Exception ex)
        {
            OnDeviceErrorOccurred(new DeviceErrorEventArgs(ex));
        }

        #endregion

        /// <summary>
        /// Named aliases for the user variables and flags that the axis macro uses for routine
        /// selection, sequence numbering, return values, homing and position state.
        /// </summary>
        const EParamID ROUTINE_SELECT_PARAM = EParamID.UserVariable19;

        const EParamID ROUTINE_SEQUENCE_PARAM = EParamID.UserVariable16;

        const EParamID RETURN_CODE_PARAM = EParamID.UserVariable05;
        const EParamID HOME_DONE_PARAM = EParamID.FlagHome;
        const EParamID HOME_INITIAL_POSITION_PARAM = EParamID.UserVariable06;
        // * this value is also indicative that the Axis is at a Complete position
        // So use this to indicate position complete 
        const EParamID IN_POSITION_PARAM = EParamID.UserVariable10;
        const EParamID SERVO_OFFSET_PARAM = EParamID.UserVariable14;
        
        // MACRO LIBRARY USER PARAMS
        const EParamID   FIRST_PARAM = EParamID.UserVariable00;
        const EParamID    LAST_PARAM = EParamID.UserVariable04;

        const int LICENSE_VERSION = 1;

        const int LICENSE_DATA_BYTES = 58;

        const float HOME_DONE = 1.0f;

        /// <summary>
        /// Used only as the tolerance added before Floor in TriggerCount.
        /// </summary>
        const double OFFSET_CAL_SPEED_MM = 1E-3; // 1mm


        /// <summary>
        /// Lists instruments found on the network whose model is "XCD", keyed by address with a
        /// display label; two results with the same address would make Add throw.
        /// </summary>
        public IDictionary<string, string> Search()
        {
            Dictionary<string, string> addresses = new Dictionary<string, string>();
            InstrumentInfo[] arrayXcd = CommsEthernet.FindAllInstruments();
            foreach ( InstrumentInfo info in arrayXcd )
            {
                if ( info.Model.Equals( "XCD" ) )
                {
                    addresses.Add( info.Address, "XCD (" + info.Address + ")" );
                }
            }
            return addresses;
        }

        /// <summary>
        /// Only updates the settings; the new address is used on the next Connect, and a malformed
        /// string throws from IPAddress.Parse.
        /// </summary>
        public void SetAddress( string Address )
        {
            m_Settings.IPAddress = IPAddress.Parse( Address );
        }

        /// <summary>
        /// Scale used by ToCounts and FromCounts, and in DoHoming's timeout.
        /// </summary>
        public const double COUNTS_PER_M = 1E3;
        /// <summary>
        /// TimerTick re-reads the electrometer model once every this many ticks.
        /// </summary>
        const int STATUS_CHECK_PERIOD = 10;

        const EChannel INPUT_ELECTROMETER_DETECT_0_AXIS = EChannel.X;
        const EParamID INPUT_ELECTROMETER_DETECT_0_PARAM = EParamID.Io1;

        const EChannel INPUT_ELECTROMETER_DETECT_1_AXIS = EChannel.Y;
        const EParamID INPUT_ELECTROMETER_DETECT_1_PARAM = EParamID.Io1;

        const EChannel INPUT_SYSTEM_BOX_PRESENT_AXIS = EChannel.Z;
        const EParamID INPUT_SYSTEM_BOX_PRESENT_PARAM = EParamID.Io1;

        // Laser connected on IO2 channel : SW7, 10 on X-Axis
        const EChannel OUTPUT_LASER_ENABLE_AXIS = EChannel.X;
        const EParamID OUTPUT_LASER_ENABLE_PARAM = EParamID.Io2;

        // Piezo connected on IO2 channel : SW7, 10 on Y-Axis
        const EChannel OUTPUT_PIEZO_ENABLE_AXIS = EChannel.Y;
        const EParamID OUTPUT_PIEZO_ENABLE_PARAM = EParamID.Io2;

        const EChannel OUTPUT_ELECTROMETER_GAIN_0_AXIS = EChannel.X;
        const EParamID OUTPUT_ELECTROMETER_GAIN_0_PARAM = EParamID.Io3;

        const EChannel OUTPUT_ELECTROMETER_GAIN_1_AXIS = EChannel.Y;
        const EParamID OUTPUT_ELECTROMETER_GAIN_1_PARAM = EParamID.Io3;

        const EChannel OUTPUT_ELECTROMETER_GAIN_2_AXIS = EChannel.Z;
        const EParamID OUTPUT_ELECTROMETER_GAIN_2_PARAM = EParamID.Io3;

        /// <summary>
        /// I/O direction values written to each axis during initialisation.
        /// </summary>
        const int IO_DIRECTION_X = 0x0D;
        const int IO_DIRECTION_Y = 0x0D;
        const int IO_DIRECTION_Z = 0x09;

        // Using negative-logic
        const double IO_LOGIC_TRUE = 0.0;
        const double IO_LOGIC_FALSE = 1.0;

        /// <summary>
        /// Serialises every command exchange with the instrument, including those made from
        /// property getters and event handlers.
        /// </summary>
        private object m_commsLock = new object();
        /// <summary>
        /// Held by TimerTick so that overlapping pool work items skip instead of queueing up.
        /// </summary>
        private object m_TimerLock = new object();
        /// <summary>
        /// Guards m_XcdStatus and the set-then-reset pulse of m_XcdStatusUpdated.
        /// </summary>
        private object m_XcdStatusLock = new object();

        private Dictionary<string, double>[] m_AxisValues;

        InstrumentXCD m_Xcd = null;
        /// <summary>
        /// Count of consecutive polls in which the axis's routine variable read -1; cleared on new
        /// set points and on any other reading.
        /// </summary>
        int[] m_aiSetPointReachedCount;
        private XcdSettings m_Settings;
        ParameterCollection.EditableParameterCollection m_Parameters;

        private bool m_bIsConnected;
        /// <summary>
        /// Manual-reset event pulsed on every stored status; it stays set only after StopTimer.
        /// </summary>
        private EventWaitHandle m_XcdStatusUpdated = new EventWaitHandle(false, EventResetMode.ManualReset);

        /// <summary>
        /// Slot order of the move arguments; each slot number becomes an offset from UserVariable00
        /// in RunMacro.
        /// </summary>
        private enum EMoveParameters
        {
            TargetPosition,
            TriggerMode,
            TriggerStart,
            TriggerIncrement,
            TriggerCount
        }

        public enum EParamAxis
        {
            X,
            Y,
            Z
        }

        // Must have corresponding entry in AxisScan macro program
        private enum ERoutine
        {
            /// <summary>
            /// The routine variable holds -1 when the macro is idle, which is the value
            /// GetAxisStatus and WaitForMacroToEnd test for.
            /// </summary>
            Waiting    = -1,
            Home       =  1,
            Move       =  2,
            Calibrate  =  3,
            Halt       =  4,
            Tuning     =  6
        }

        /// <summary>
        /// Three-bit gain pattern with Z as bit 2, Y as bit 1 and X as bit 0; a set bit means an
        /// active (0.0) line.
        /// </summary>
        private enum EElectrometerGainBits
        {
            x1 = 0,
            x10 = 4,
            x100 = 5,
            x1000 = 6,
            x10000 = 7
        };

        /// <summary>
        /// Two-bit detect pattern with Y as bit 1 and X as bit 0, a set bit meaning an active line.
        /// </summary>
        private enum EElectrometerDetectBits
        {
            None = 0,
            HighSpeed = 1,
            Standard = 2,
            Error = 3
        }

        /// <summary>
        /// One axis's reading in controller counts; TimerTick converts the values to metres.
        /// </summary>
        private struct AxisStatus
        {
          public float Position;
          public float Speed;
          public int Error;
          public bool Stopped;
          public string ErrorMessage;
        }

        /// <summary>
        /// True only while InitialiseControllers runs.
        /// </summary>
        private bool m_bInitialising;

        // Trigger parameters
        private ETriggerMode m_eTriggerMode;
        /// <summary>
        /// Trigger start, end and step in metres, read by SetTriggeringParameters and TriggerCount.
        /// </summary>
        private double m_dTriggerStart;
        private double m_dTriggerEnd;
        private double m_dTriggerStep;

        // Tick counter for limiting poll rate for slow events like electrometer gain changes
        private int m_nTickCounter;

        // Local state for message returned by positioner
        private XcdStatus m_XcdStatus;



        // Sequence number for knowing when a macro has ended
        private int m_nSequenceNumber;
    }
}
