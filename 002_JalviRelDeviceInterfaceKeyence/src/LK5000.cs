/*
 * Drives a laser displacement sensor through the LKIF2 library over Ethernet. It exposes the live
 * distance as a single "Distance" parameter in metres and the device's data storage as a float
 * array. Connect opens the device, sends a fixed configuration plus the user settings through
 * Initialise, and starts a 100 ms thread-pool timer. Each tick reads the distance and storage
 * status, updates the shared measurement dictionary and raises NewValues, SetPointReached and
 * DataStorageFinished. Device calls other than the sampling-cycle conversion run under
 * m_CommsLock, so the timer, settings changes and data storage calls on other threads never
 * interleave on the device. A counter of storage starts and clears lets a tick discard a status
 * read taken before one of them.
 */
using System;
using System.Collections.Generic;
using JalviRel.ScanDevices;

namespace JalviRel.DeviceInterface.Keyence
{
    /// <summary>
    /// Class to control an LK5000.
    /// </summary>
    public class LK5000 : ILaser, IDeviceController, IDataStorage
    {
        #region Constants

        /// <summary>
        /// Converts values from counts to seters
        /// </summary>
        public const int COUNTS_PER_M = 1000000; // 0.000001m per count

        /// <summary>
        /// Output indexes for the per-output LKIF2 calls: OUT_1 gets the step filter length and
        /// OUT_2 the sweep one, and stored data is read back from OUT_2 only.
        /// </summary>
        private const int OUT_1 = 0; // sensor output 1
        private const int OUT_2 = 1; // sensor output 2
        private const int HEAD_1 = 0; // sensor Head 1 (the only sensor head at the time of writting)
        private const int HEAD_2 = 1; // sensor Head 2 (not in use at the time of writting)

        #endregion

        #region Fields

        /// <summary>
        /// The last measurements taken.
        /// </summary>
        Dictionary<string, double> m_Measurements;

    
        /// <summary>
        /// Stored-result count as last accepted by TimerTick, and zeroed by a start or a successful
        /// clear; DataStorageGetData reads this many values.
        /// </summary>
        private int m_nDataStorageCount = 0;

        /// <summary>
        /// Always assigned through the Settings property, so edits reach Settings_SettingChanged.
        /// </summary>
        private LK5000Settings m_Settings;
        /// <summary>
        /// Holds the single Distance parameter, which TimerTick reads by position at index 0.
        /// </summary>
        private ParameterCollection.EditableParameterCollection m_Parameters;

        /// <summary>
        /// Set only after Connect has opened, initialised and started the timer, and cleared by
        /// Disconnect; Settings_SettingChanged sends nothing while it is false.
        /// </summary>
        private bool m_bIsConnected;

        /// <summary>
        /// True until a data storage start succeeds; TimerTick sets it back once a status read
        /// shows storing has ended, and raises DataStorageFinished when it does.
        /// </summary>
        private bool m_bDataStorageStopped = true;
        /// <summary>
        /// Counts the starts and clears of data storage, so TimerTick drops a storage status read
        /// before one of them.
        /// </summary>
        private int m_nDataStorageResets = 0;
        /// <summary>
        /// Kept equal to the cycle sent by Initialise, so DataStorageStart converts the requested
        /// interval against the cycle the device is using.
        /// </summary>
        private LKIF2.SAMPLINGCYCLE m_samplingCycle = LKIF2.SAMPLINGCYCLE._200USEC;

        #endregion

        /// <summary>
        /// Public Constructor.
        /// </summary>
        public LK5000()
        {
            // Assigned through the Settings property so the change handler is attached;
            // m_bIsConnected is still false, so nothing is sent to the device.
            LK5000Settings settings = new LK5000Settings();
            settings.IPAddress = System.Net.IPAddress.Parse("192.168.10.10");
            Settings = settings;

            m_Parameters = new ParameterCollection.EditableParameterCollection();
            // The dictionary is handed to the Parameter below and later updated in place by
            // TimerTick, so the instance must not be replaced.
            m_Measurements = new Dictionary<string, double>();
            m_Measurements.Add("Distance", 0);

            // Range is -0.1 m to +0.1 m, in metres, the unit FromCounts produces.
            Parameter p = new Parameter("Distance", "m", -100e-3, 100e-3, m_Measurements);
            p.SetPoint = 0;
            m_Parameters.Add(p);
            // The handler is empty, so a set point change is only noticed by TimerTick through
            // IsAtSetPoint.
            p.SetPointChanged += axis_SetPointChanged;
        }
        #region ILaser Members

        /// <summary>
        /// The same dictionary instance that backs the Distance parameter.
        /// </summary>
        protected Dictionary<string, double> Measurements
        {
            get { return m_Measurements; }
        }

        #region IDeviceController Members

        /// <summary>
        /// Gets the name of the Device.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return "OSP Laser Controller"; }
        }

        /// <summary>
        /// Gets a description of the device.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return "Measure displacement using the OSP Laser Controller"; }
        }

        /// <summary>
        /// Gets or sets the settings for the device.
        /// </summary>
        /// <value>The settings.</value>
        public object Settings
        {
            get { return m_Settings; }
            // Detaches the handler from the old settings before attaching it to the new ones, so a
            // replaced object stops driving the device and no object is subscribed twice. A
            // non-null value must be an LK5000Settings, or the final cast throws.
            private set
            {
                if (m_Settings != null)
                {
                    m_Settings.SettingChanged -= this.Settings_SettingChanged;
                }
                if (value != null)
                {
                    ((Settings)value).SettingChanged += this.Settings_SettingChanged;
                }
                m_Settings = (LK5000Settings)value;
            }
        }

        /// <summary>
        /// Gets or sets the settings for the device as a string.
        /// </summary>
        /// <value>The serialised settings.</value>
        public string SerialisedSettings
        {
            // A missing settings object serialises to an empty string, which the setter turns back
            // into null.
            get
            {
                if (m_Settings == null)
                {
                    return "";
                }
                return JalviRel.DeviceInterface.Settings.Serialize(m_Settings);
            }
            set
            {
                // Null or empty clears the settings; anything else must deserialise to
                // LK5000Settings. In both cases the result goes through the Settings setter, so
                // the change handler follows the new object.
                if (string.IsNullOrEmpty(value))
                {
                    Settings = null;
                }
                else
                {
                    Settings = (LK5000Settings)JalviRel.DeviceInterface.Settings.Deserialize(typeof(LK5000Settings), value);
                }
            }
        }

        /// <summary>
        /// Gets the axis.
        /// </summary>
        /// <value>The axis.</value>
        public ParameterCollection Parameters
        {
            // Callers get a read-only view; the editable collection stays private to this class.
            get
            {
                if (m_Parameters == null)
                {
                    return null;
                }
                else
                {
                    return m_Parameters.ReadOnlyCollection;
                }
            }
        }

        /// <summary>
        /// Connects to the device.
        /// </summary>
        public void Connect()
        {
            // If OpenDevice fails (DeviceUserMsgException) or Initialise throws, m_bIsConnected is
            // still false. The finally block then disconnects, stopping any timer and closing the
            // device before the exception propagates.
            try
            {
                if (OpenDevice(m_Settings.IPAddress))
                {
                    Initialise();
                    // The timer starts only after configuration, so the first tick reads a
                    // configured device.
                    StartTimer();

                    m_bIsConnected = true;
                }
                else
                {
                    throw new DeviceUserMsgException("Failed to connect to OSP device.");
                }
            }
            finally
            {
                if (!m_bIsConnected)
                {
                    Disconnect();
                }
            }
        }

        /// <summary>
        /// Measurement is stopped while the configuration is sent and restarted at the end, all
        /// under m_CommsLock so a timer tick cannot read a half-configured device. The filters are
        /// sent at the settings' lengths. Later edits to FilterLengthStep and FilterLengthSweep
        /// reach the device through Settings_SettingChanged.
        /// </summary>
        private void Initialise()
        {
            lock (m_CommsLock)
            {
                LKIF2.StopMeasure();

                m_samplingCycle = LKIF2.SAMPLINGCYCLE._200USEC;
                LKIF2.SetSamplingCycle(m_samplingCycle);
                // Median and moving-average filter are per output; OUT_1 uses FilterLengthStep and
                // OUT_2 uses FilterLengthSweep, both through ConvertFilterLength.
                LKIF2.SetMedian(OUT_1, LKIF2.MEDIAN._31);
                LKIF2.SetFilter(OUT_1, LKIF2.FILTERMODE.MOVING_AVERAGE, ConvertFilterLength(m_Settings.FilterLengthStep));
                LKIF2.SetFilter(OUT_2, LKIF2.FILTERMODE.MOVING_AVERAGE, ConvertFilterLength(m_Settings.FilterLengthSweep));// Sweep mode
                // Display unit, tolerance, scaling and zero are set identically on both outputs,
                // so the outputs differ only in filter length.
                LKIF2.SetDisplayUnit(OUT_1, LKIF2.DISPLAYUNIT._0000_01UM);
                LKIF2.SetDisplayUnit(OUT_2, LKIF2.DISPLAYUNIT._0000_01UM);
                LKIF2.SetTolerance(OUT_1, 5000, -5000, 0);
                LKIF2.SetTolerance(OUT_2, 5000, -5000, 0);
                LKIF2.SetScaling(OUT_1, 0, 0, 1000, 1000);
                LKIF2.SetScaling(OUT_2, 0, 0, 1000, 1000);
                LKIF2.SetZeroSingle(OUT_1, 0);
                LKIF2.SetZeroSingle(OUT_2, 0);
                // Head settings go to HEAD_1 only; these three are the ones
                // Settings_SettingChanged can resend later.
                LKIF2.SetReflectionMode(HEAD_1, ConvertReflectionMode(m_Settings.ReflectivityMode));
                LKIF2.SetMeasureMode(HEAD_1, ConvertMeasurementMode(m_Settings.MeasurementMode));
                LKIF2.SetCalcTarget(HEAD_1, ConvertPeekCalc(m_Settings.PeakDetectionMode));

                LKIF2.StartMeasure();
            }
        }


        /// <summary>
        /// Returns true only when the device opens and the StopMeasure that follows replies OK or
        /// NAK_INVALID_STATE. Any other reply leaves the result false, and Connect then throws and
        /// disconnects.
        /// </summary>
        private bool OpenDevice(System.Net.IPAddress ipAddress)
        {
            bool bOK = false;

            byte[] addressBytes = ipAddress.GetAddressBytes();
            // Packs the four IPv4 octets with the first octet in the lowest byte, so a.b.c.d
            // becomes d<<24 | c<<16 | b<<8 | a. A top octet of 128 or more gives a negative int
            // with the same bit pattern; shifts do not throw.
            int address = (addressBytes[3] << 24) +
                          (addressBytes[2] << 16) +
                          (addressBytes[1] << 8) +
                           addressBytes[0];

            LKIF2.OPENPARAM_ETHERNET openParamEthernet = new LKIF2.OPENPARAM_ETHERNET();
            openParamEthernet.IPAddress.S_addr = address;

            LKIF2.RC rc;
            lock (m_CommsLock)
            {
                rc = LKIF2.OpenDeviceETHER(ref openParamEthernet);
                if (rc == LKIF2.RC.OK)
                {
                    rc = LKIF2.StopMeasure();
                    if (rc == LKIF2.RC.OK || rc == LKIF2.RC.NAK_INVALID_STATE)
                    {
                        bOK = true;
                    }
                }
            }

            return bOK;
        }


        /// <summary>
        /// Disconnects from the device.
        /// </summary>
        public void Disconnect()
        {
            // Stops scheduling ticks before the device is closed. A failed close is only logged,
            // and the instance is marked disconnected either way; both Connect and TimerTick rely
            // on this.
            StopTimer();
            lock (m_CommsLock)
            {
                LKIF2.RC rc;

                rc = LKIF2.CloseDevice();
                if (rc != LKIF2.RC.OK)
                {
                    Console.WriteLine("Failed to close device.");
                }
            }
            m_bIsConnected = false;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
        public bool IsConnected
        {
            get { return m_bIsConnected; }
        }

        /// <summary>
        /// Raized when new data is available.
        /// </summary>
        public event EventHandler NewValues;

        /// <summary>
        /// Called from TimerTick on a thread-pool thread once per tick, after m_CommsLock has been
        /// released.
        /// </summary>
        protected void OnNewValues(EventArgs e)
        {
            if (NewValues != null)
            {
                NewValues(this, e);
            }
        }


        #endregion


        #region IDeviceController Members

        public event EventHandler SetPointReached;

        /// <summary>
        /// Raised by TimerTick on the tick that finds the parameter not at its set point.
        /// </summary>
        protected void OnSetPointReached(EventArgs e)
        {
            if (SetPointReached != null)
            {
                SetPointReached(this, e);
            }
        }

        #region Data Storage

        /// <summary>
        /// interval is in seconds, since it is compared with SamplingCycleToSeconds; length is a
        /// number of results, and zero or less asks for 12000000.
        /// </summary>
        public void DataStorageStart(ETriggerMode triggerMode, double interval, int length)
        {

            LKIF2.STORAGECYCLE eStorageCycle = LKIF2.STORAGECYCLE._1;
            int nLength = 0;

            // Start and Duration throw before the device is touched. Any value not listed keeps
            // STORAGECYCLE._1.
            switch (triggerMode)
            {
                case ETriggerMode.None:
                    if (interval <= 0)
                    {
                        throw new ArgumentOutOfRangeException("interval", "Must be > 0 when trigger mode is None");
                    }
                    // CalcStorageCycle throws NotSupportedException when no cycle is close enough,
                    // again before any device call.
                    eStorageCycle = CalcStorageCycle(m_samplingCycle, interval, 1e-3); // maxError is 0.1% 
                    break;
                case ETriggerMode.External:
                    eStorageCycle = LKIF2.STORAGECYCLE.TIMING;
                    break;
                case ETriggerMode.Start:
                    throw new NotSupportedException("Trigger Mode Start is not supported");
                case ETriggerMode.Duration:
                    throw new NotSupportedException("Trigger Mode Duration is not supported");
            }

            if (length > 0)
            {
                nLength = length;
            }
            else
            {
                nLength = 12000000;
            }


            LKIF2.RC rc;

            lock (m_CommsLock)
            {
                // Storage is set up with measurement stopped: OUT_1 and OUT_2 each get a
                // synchronization and storage target, then the length and cycle are sent.
                // Measurement restarts, with a 10 ms pause before storage begins. Only the result
                // of DataStorageStart decides the stopped flag.
                rc = LKIF2.StopMeasure();

                rc = LKIF2.SetSynchronization(0, OUT_1);
                rc = LKIF2.SetStorageTarget(0, OUT_1);
                rc = LKIF2.SetSynchronization(1, OUT_2);
                rc = LKIF2.SetStorageTarget(1, OUT_2);

                rc = LKIF2.SetDataStorage(nLength, eStorageCycle);

                rc = LKIF2.StartMeasure();
                System.Threading.Thread.Sleep(10);
                rc = LKIF2.DataStorageStart();
                // Counted whether or not the start succeeded, so a tick that read status before
                // this point drops it instead of overwriting the zeroed count or flag.
                m_nDataStorageResets++;
                if (rc == LKIF2.RC.OK)
                {
                    m_bDataStorageStopped = false;
                    m_nDataStorageCount = 0;
                }
                else
                {
                    Console.WriteLine("LK5000: Failed to start data storage");
                    m_bDataStorageStopped = true;
                    m_nDataStorageCount = 0;
                }
            }
        }
        /// <summary>
        /// Sends the stop only. m_bDataStorageStopped is left for TimerTick, which sets it and
        /// raises DataStorageFinished once a status read reports storing has ended.
        /// </summary>
        public void DataStorageStop()
        {
            LKIF2.RC rc;

            lock (m_CommsLock)
            {
                rc = LKIF2.DataStorageStop();
                if (rc != LKIF2.RC.OK )
                {
                    Console.WriteLine("LK5000: Failed to stop data storage");
                }
            }
        }

        /// <summary>
        /// Makes up to three attempts and retries only on NAK_INVALID_STATE. Each retry waits 100
        /// ms outside m_CommsLock, so ticks can run meanwhile. Trace: attempt 1 leaves nRetry at 1,
        /// attempt 2 at 2, attempt 3 at 3, and 3 &lt; 3 ends the loop.
        /// </summary>
        public void DataStorageClear()
        {
            LKIF2.RC rc;
            int nRetry = 0;

            do
            {
                if (nRetry++ > 0)
                {
                    Console.WriteLine("LK5000: Retry clear data storage");
                    System.Threading.Thread.Sleep(100);
                }
                lock (m_CommsLock)
                {
                    rc = LKIF2.DataStorageInit();
                    if (rc == LKIF2.RC.OK)
                    {
                        // A successful clear zeroes the count and bumps the reset counter, so a
                        // tick already in progress cannot restore the old count.
                        m_nDataStorageCount = 0;
                        m_nDataStorageResets++;
                    }
                }
            } while (rc == LKIF2.RC.NAK_INVALID_STATE && nRetry < 3);

            if (rc != LKIF2.RC.OK )
            {
                Console.WriteLine("LK5000: Failed to clear data storage");
            }
        }

        public float[] DataStorageGetData()
        {
            // Uses the count from the last timer tick, so results stored since then are not read.
            // A count of zero, or a failed read, gives an empty array.
            int nCount = DataStorageCount;
            LKIF2.FLOATVALUE[] data = new LKIF2.FLOATVALUE[nCount];
            int storageStatus = 0;
            LKIF2.RC rc;

            lock (m_CommsLock)
            {
                // Results come from OUT_2, the output filtered with FilterLengthSweep.
                rc = LKIF2.DataStorageGetData(OUT_2, nCount, data, ref storageStatus);
            }
            if (rc != LKIF2.RC.OK )
            {
                Console.WriteLine("LK5000: Failed to get stored data");
                return new float[0];
            }

            float[] values = new float[nCount];

            for (int n = 0; n < nCount; n++)
            {
                LKIF2.FLOATVALUE d  = data[n];

                // Each value is converted like the live reading: counts become metres when valid,
                // range-over becomes an infinity, and anything else becomes NaN.
                values[n] = GetMeasurementValue(d.FloatResult, d.value);
            }

            return values;
        }

        public int DataStorageCount
        {
            get { return m_nDataStorageCount; }
        }

        public bool DataStorageStopped
        {
            get { return m_bDataStorageStopped; }
        }

        public event EventHandler DataStorageFinished;

        public void OnDataStorageFinished(EventArgs e)
        {
            if (DataStorageFinished != null)
            {
                DataStorageFinished(this, e);
            }
        }

        #endregion



        #region Read Data Timer

        private System.Threading.Timer m_commsTimer;
        private object m_TimerLock = new object();
        /// <summary>
        /// The first tick fires after 1 ms and then every 100 ms on a thread-pool thread; StopTimer
        /// disposes the timer created here.
        /// </summary>
        protected void StartTimer()
        {
            // Create an event handling delegate for the tick event and create a timer object.
            System.Threading.TimerCallback timerDelegate =
                new System.Threading.TimerCallback(TimerTick);
            m_commsTimer = new System.Threading.Timer(timerDelegate, null, 1, 100);// 100ms second interval

        }
        /// <summary>
        /// Does nothing when no timer exists, so Disconnect can run after a Connect that failed
        /// before StartTimer.
        /// </summary>
        protected void StopTimer()
        {
            if (m_commsTimer != null)
            {
                m_commsTimer.Dispose();
                m_commsTimer = null;
            }
        }

        /// <summary>
        /// Serialises device calls and the writes to the data storage count, stopped flag and reset
        /// counter that the timer and callers share.
        /// </summary>
        object m_CommsLock = new object();
        protected void TimerTick(object stateInfo)
        {
            // With TryEnter, a tick that overlaps a still-running one returns at once instead of
            // waiting, so slow device replies never stack up ticks.
            if (System.Threading.Monitor.TryEnter(m_TimerLock))
            {
                try
                {
                    bool bSetPointReached = false;
                    bool bFinishedScan = false;
                    // Taken before GetStatus, so a start or clear on another thread during the
                    // status read shows up as a changed counter below.
                    int nDataStorageResets = m_nDataStorageResets;
                    MeasurementStatus status = GetStatus();

                    Parameter p;
                    p = m_Parameters[0];
                    // The distance is written and the set point checked under a lock on the
                    // parameter object. Any tick that finds the parameter off its set point
                    // declares it reached at once, so a new set point counts as reached on the
                    // next tick without comparing it to the distance.
                    lock (p)
                    {
                        m_Measurements["Distance"] = status.Distance;
                        if (!p.IsAtSetPoint)
                        {
                            p.SetPointHasNowBeenReached();
                            bSetPointReached = true;
                        }
                    }

                    lock (m_CommsLock)
                    {
                        // A status read before a start or clear on another thread is dropped.
                        if (nDataStorageResets == m_nDataStorageResets)
                        {
                            m_nDataStorageCount = status.StoredResults;
                            if (!m_bDataStorageStopped && !status.StoringData)
                            {
                                m_bDataStorageStopped = true;
                                bFinishedScan = true;
                            }
                        }
                    }

                    // Events fire after m_CommsLock is released, so handlers can call device
                    // methods that take it.
                    OnNewValues(EventArgs.Empty);
                    if (bSetPointReached)
                    {
                        OnSetPointReached(EventArgs.Empty);
                    }
                    if (bFinishedScan)
                    {
                        OnDataStorageFinished(EventArgs.Empty);
                    }

                }
                catch (Exception ex)
                {
                    // Any exception in a tick disconnects the device, and the timer is disposed
                    // from inside its own callback.
                    Console.WriteLine("LaserController TimerTick() exception: {0}", ex.Message);
                    Console.WriteLine("LaserController TimerTick() Disconnecting");
                    Disconnect();
                }
                finally
                {
                    System.Threading.Monitor.Exit(m_TimerLock);
                }
            }
        }

        /// <summary>
        /// One tick's reads: distance in metres (NaN or an infinity when not valid), stored result
        /// count, and whether the device still reports storing.
        /// </summary>
        private struct MeasurementStatus
        {
            public float Distance;
            public int StoredResults;
            public bool StoringData;

            public MeasurementStatus(float distance, int storedResults, bool storingData)
            {
                Distance = distance;
                StoredResults = storedResults;
                StoringData = storingData;
            }
            /// <summary>
            /// NaN distance, zero count, not storing. Because this is a struct, a copy taken from
            /// it can change without altering Empty.
            /// </summary>
            static public readonly MeasurementStatus Empty = new MeasurementStatus(float.NaN, 0, false);
        }

        private MeasurementStatus GetStatus()
        {
            // Starts as a copy of Empty, and every path below sets each field.
            MeasurementStatus status = MeasurementStatus.Empty;
            LKIF2.FLOATVALUE_OUT valueOut = new LKIF2.FLOATVALUE_OUT();

            LKIF2.RC rc;

            lock (m_CommsLock)
            {
                rc = LKIF2.GetCalcDataSingle(HEAD_1, ref valueOut);
                if (rc == LKIF2.RC.OK)
                {
                    status.Distance = GetMeasurementValue(valueOut.FloatResult, valueOut.value);
                }
                else
                {
                    Console.WriteLine("LK5000: Failed to read distance : {0}", rc);
                    status.Distance = float.NaN;
                }

                // Storage status is queried only while storage is running. Otherwise the last
                // count is kept and storing is reported as ended, so TimerTick raises no finish
                // event.
                if (!m_bDataStorageStopped)
                {
                    int queue  = 0;
                    int sample = 0;
                    rc = LKIF2.DataStorageGetStatus(ref queue, ref sample);
                    if (rc == LKIF2.RC.OK)
                    {
                        status.StoredResults = sample;
                        // A non-zero queue means storing is still in progress; the sample value
                        // becomes the stored result count.
                        status.StoringData = queue != 0;
                    }
                    else
                    {
                        // On a failed status read the last count is kept and storage counts as
                        // still running, so the next tick reads the status again.
                        Console.WriteLine("LK5000: Failed to read Storage status");
                        status.StoredResults = m_nDataStorageCount;
                        status.StoringData = true;
                    }
                }
                else
                {
                    status.StoredResults = m_nDataStorageCount;
                    status.StoringData = false; 
                }
            }
            return status;
        }

        #endregion

        #endregion

        #endregion

        #region Events

        private void axis_SetPointChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Resends only the changed property, with measurement stopped around it. An IPAddress
        /// change, or any other name, sends only the stop and restart; a new address takes effect
        /// at the next Connect, when OpenDevice reads it. The names compared here must match the
        /// strings LK5000Settings passes to AfterPropertySet.
        /// </summary>
        private void Settings_SettingChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes made while disconnected are not sent; Initialise applies them at the next
            // Connect.
            if (!m_bIsConnected)
            {
                return;
            }

            lock (m_CommsLock)
            {
                LKIF2.StopMeasure();
                if (e.PropertyName == "MeasurementMode")
                {
                    LKIF2.SetMeasureMode(HEAD_1, ConvertMeasurementMode(m_Settings.MeasurementMode));
                }
                else if (e.PropertyName == "ReflectivityMode")
                {
                    LKIF2.SetReflectionMode(HEAD_1, ConvertReflectionMode(m_Settings.ReflectivityMode));
                }
                else if (e.PropertyName == "PeakDetectionMode")
                {
                    LKIF2.SetCalcTarget(HEAD_1, ConvertPeekCalc(m_Settings.PeakDetectionMode));
                }
                else if (e.PropertyName == "FilterLengthStep")
                {
                    LKIF2.FILTERPARA filter = ConvertFilterLength(m_Settings.FilterLengthStep);
                    LKIF2.SetFilter(OUT_1, LKIF2.FILTERMODE.MOVING_AVERAGE, filter);
                }
                else if (e.PropertyName == "FilterLengthSweep")
                {
                    LKIF2.FILTERPARA filter = ConvertFilterLength(m_Settings.FilterLengthSweep);
                    LKIF2.SetFilter(OUT_2, LKIF2.FILTERMODE.MOVING_AVERAGE, filter);
                }


                LKIF2.StartMeasure();
            }
        }

        #endregion

        #region Monitoring Functions

        /// <summary>
        /// Gets the profile of light reaching the CMOS sensor in sensor head 1.
        /// </summary>
        /// <returns></returns>
        public int[] GetLightProfile()
        {
            // Reads the head 1 profile into a 2048-byte buffer and widens each byte to int. The
            // levels array is not returned, and the buffer is converted whatever rc is.
            byte[] profile = new byte[2048];
            int[] level = new int[4];
            LKIF2.RC rc;

            lock (m_CommsLock)
            {
                rc = LKIF2.GetLight(0 /*HEADNO_00*/, 0 /*DATATYPE_PROFILE*/, level, profile);
                if (rc != LKIF2.RC.OK )
                {
                    Console.WriteLine("GetLightProfile failed : {0}", rc );
                }
            }
            return Array.ConvertAll<byte,int>(profile, Convert.ToInt32);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Maps one LKIF2 result to metres. VALID is divided by COUNTS_PER_M, positive and negative
        /// range-over become the matching infinity, and WAITING, ALARM, INVALID or any other status
        /// become NaN. Example: a VALID 1500 gives 0.0015.
        /// </summary>
        private static float GetMeasurementValue( LKIF2.FLOATRESULT resultStatus, float value)
        {
            float fValue;
            switch (resultStatus)
            {
                case LKIF2.FLOATRESULT.VALID:
                    fValue = FromCounts( value);
                    break;
                case LKIF2.FLOATRESULT.RANGEOVER_P:
                    fValue = float.PositiveInfinity;
                    break;
                case LKIF2.FLOATRESULT.RANGEOVER_N:
                    fValue = float.NegativeInfinity;
                    break;
                case LKIF2.FLOATRESULT.WAITING:
                case LKIF2.FLOATRESULT.ALARM:
                case LKIF2.FLOATRESULT.INVALID:
                default:
                    fValue = float.NaN;
                    break;
            }
            return fValue;
        }

        /// <summary>
        /// Metres to counts: 0.002 m gives 2000.
        /// </summary>
        public static float ToCounts(float value)
        {
            return value * LK5000.COUNTS_PER_M;
        }

        /// <summary>
        /// Counts to metres: 2000 gives 0.002 m.
        /// </summary>
        public static float FromCounts(float value)
        {
            return value / LK5000.COUNTS_PER_M;
        }


        /// <summary>
        /// Walks STORAGE_CYCLE_VALUES, tracking the relative error |ratio - value| / ratio, and
        /// stops at the first entry whose error grows, stepping back one. The index is cast
        /// directly to STORAGECYCLE, so the table order must match that enum. Example: a 0.0002 s
        /// cycle and a 0.001 s interval give a ratio of 5, and an entry of 5 gives error 0. An
        /// error above maxError throws.
        /// </summary>
        public static LKIF2.STORAGECYCLE CalcStorageCycle(LKIF2.SAMPLINGCYCLE samplingCycle, double interval, double maxError)
        {
          int n = 0;
          double cycleInverval = LKIF2.SamplingCycleToSeconds(samplingCycle);
          double ratio = interval/cycleInverval;
          double error = double.MaxValue;
          for (n = 0; n < LKIF2.STORAGE_CYCLE_VALUES.Length; n++)
          {
              double value = LKIF2.STORAGE_CYCLE_VALUES[n];
              double deltaError = Math.Abs(ratio - value) / ratio;
              // The first entry can never trigger this, because error starts at double.MaxValue,
              // so n never steps back below zero.
              if (deltaError > error)
              {
                  // last value was better, use it
                  n--;
                  break;
              }
              error = deltaError;
          }
          // Reached only when no entry made the error grow, leaving n one past the last index; the
          // last entry is then used.
          if( n == LKIF2.STORAGE_CYCLE_VALUES.Length )
          {
              n--;
          }
          if (error > maxError)
          {
              throw new NotSupportedException("No Storage Cycle found for given interval");
          }
          return (LKIF2.STORAGECYCLE)n;
        }

        /// <summary>
        /// Converts between our enum and the enum of the library.
        /// </summary>
        /// <param name="measurementMode">The measurement mode.</param>
        /// <returns>The muilt point mode.</returns>
        private static LKIF2.MEASUREMODE ConvertMeasurementMode(ELaserMeasureMode measurementMode)
        {
            // Values not listed fall back to NORMAL. TransparentTop and Thickness both map to MRS,
            // TransparentBottom to TRAN_1 and Intensity to TRAN_2.
            LKIF2.MEASUREMODE eMeasurementMode = LKIF2.MEASUREMODE.NORMAL;
            switch (measurementMode)
            {
                case ELaserMeasureMode.Diffuse:
                    eMeasurementMode = LKIF2.MEASUREMODE.NORMAL;
                    break;
                case ELaserMeasureMode.TransparentTop:
                    eMeasurementMode = LKIF2.MEASUREMODE.MRS;
                    break;
                case ELaserMeasureMode.TransparentBottom:
                    eMeasurementMode = LKIF2.MEASUREMODE.TRAN_1;
                    break;
                case ELaserMeasureMode.Intensity:
                    eMeasurementMode = LKIF2.MEASUREMODE.TRAN_2;
                    break;
                case ELaserMeasureMode.Thickness:
                    eMeasurementMode = LKIF2.MEASUREMODE.MRS;
                    break;
            }
            return eMeasurementMode;
        }

        /// <summary>
        /// Converts between our enum and the enum of the library.
        /// </summary>
        /// <param name="reflectionMode">The reflection mode.</param>
        /// <returns>The surface mode.</returns>
        private static LKIF2.REFLECTIONMODE ConvertReflectionMode(ELaserReflectionMode reflectionMode)
        {
            // Anything other than Mirror ends up as DIFFUSION.
            LKIF2.REFLECTIONMODE eReflectionMode = LKIF2.REFLECTIONMODE.DIFFUSION;
            switch (reflectionMode)
            {
                case ELaserReflectionMode.Diffuse:
                    eReflectionMode = LKIF2.REFLECTIONMODE.DIFFUSION;
                    break;
                case ELaserReflectionMode.Mirror:
                    eReflectionMode = LKIF2.REFLECTIONMODE.MIRROR;
                    break;
            }
            return eReflectionMode;
        }

        /// <summary>
        /// Converts between our enum and the enum of the library.
        /// </summary>
        /// <param name="peekCalc">The peek Calc.</param>
        /// <returns></returns>
        private static LKIF2.CALCTARGET ConvertPeekCalc(ELaserPeakCalc peekCalc)
        {
            // Each Peak value maps to the CALCTARGET of the same name; values not listed fall back
            // to PEAK_1.
            LKIF2.CALCTARGET eCalcTarget = LKIF2.CALCTARGET.PEAK_1;
            switch (peekCalc)
            {
                case ELaserPeakCalc.Peak_1:
                    eCalcTarget = LKIF2.CALCTARGET.PEAK_1;
                    break;
                case ELaserPeakCalc.Peak_2:
                    eCalcTarget = LKIF2.CALCTARGET.PEAK_2;
                    break;
                case ELaserPeakCalc.Peak_3:
                    eCalcTarget = LKIF2.CALCTARGET.PEAK_3;
                    break;
                case ELaserPeakCalc.Peak_4:
                    eCalcTarget = LKIF2.CALCTARGET.PEAK_4;
                    break;
                case ELaserPeakCalc.Peak_1_2:
                    eCalcTarget = LKIF2.CALCTARGET.PEAK_1_2;
                    break;
                case ELaserPeakCalc.Peak_1_3:
                    eCalcTarget = LKIF2.CALCTARGET.PEAK_1_3;
                    break;
                case ELaserPeakCalc.Peak_1_4:
                    eCalcTarget = LKIF2.CALCTARGET.PEAK_1_4;
                    break;
                case ELaserPeakCalc.Peak_2_3:
                    eCalcTarget = LKIF2.CALCTARGET.PEAK_2_3;
                    break;
                case ELaserPeakCalc.Peak_2_4:
                    eCalcTarget = LKIF2.CALCTARGET.PEAK_2_4;
                    break;
                case ELaserPeakCalc.Peak_3_4:
                    eCalcTarget = LKIF2.CALCTARGET.PEAK_3_4;
                    break;
            }
            return eCalcTarget;
        }

        /// <summary>
        /// Maps each filter length to the AVE entry with the same count; values not listed fall
        /// back to AVE_1. Initialise and Settings_SettingChanged use it for both outputs.
        /// </summary>
        private static LKIF2.FILTERPARA ConvertFilterLength(ELaserFilerLength filterLength)
        {
            LKIF2.FILTERPARA eCalcTarget = LKIF2.FILTERPARA.AVE_1;
            switch (filterLength)
            {
                case ELaserFilerLength._1:
                    eCalcTarget = LKIF2.FILTERPARA.AVE_1;
                    break;
                case ELaserFilerLength._4:
                    eCalcTarget = LKIF2.FILTERPARA.AVE_4;
                    break;
                case ELaserFilerLength._16:
                    eCalcTarget = LKIF2.FILTERPARA.AVE_16;
                    break;
                case ELaserFilerLength._64:
                    eCalcTarget = LKIF2.FILTERPARA.AVE_64;
                    break;
                case ELaserFilerLength._256:
                    eCalcTarget = LKIF2.FILTERPARA.AVE_256;
                    break;
                case ELaserFilerLength._1024:
                    eCalcTarget = LKIF2.FILTERPARA.AVE_1024;
                    break;
                case ELaserFilerLength._4096:
                    eCalcTarget = LKIF2.FILTERPARA.AVE_4096;
                    break;
                case ELaserFilerLength._16384:
                    eCalcTarget = LKIF2.FILTERPARA.AVE_16384;
                    break;
                case ELaserFilerLength._65536:
                    eCalcTarget = LKIF2.FILTERPARA.AVE_65536;
                    break;
                case ELaserFilerLength._262144:
                    eCalcTarget = LKIF2.FILTERPARA.AVE_262144;
                    break;
            }
            return eCalcTarget;
        }

        #endregion
    }

}
