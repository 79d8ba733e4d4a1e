// Stand-in for the sensor maker's LKIF2 library (its .NET wrapper and the native DLL behind it)
// and for one sensor controller with one head. The real library cannot be had; this class holds
// the enums, structs, constants and functions that LK5000 calls, keeps every setting written to
// it, and answers from a simulated target whose distance the example and the tests set. It
// answers at loopback addresses only.
using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Simulates the sensor: measurement, data storage and the light profile all follow the target
/// distance, the sampling cycle and the storage settings.
/// </summary>
public static class LKIF2
{
    #region Enums

    public enum RC
    {
        OK,
        NAK_INVALID_STATE,
        /// <summary>
        /// No sensor answers at the address given.
        /// </summary>
        ERR_OPEN,
        /// <summary>
        /// The call needs an open device.
        /// </summary>
        ERR_NOT_OPEN
    }

    public enum SAMPLINGCYCLE
    {
        _2_55USEC,
        _5USEC,
        _10USEC,
        _20USEC,
        _50USEC,
        _100USEC,
        _200USEC,
        _500USEC,
        _1MSEC
    }

    /// <summary>
    /// The positions match STORAGE_CYCLE_VALUES; TIMING stores on an external trigger.
    /// </summary>
    public enum STORAGECYCLE
    {
        _1,
        _2,
        _5,
        _10,
        _20,
        _50,
        _100,
        _200,
        _500,
        _1000,
        TIMING
    }

    public enum MEDIAN
    {
        OFF,
        _7,
        _15,
        _31
    }

    public enum FILTERMODE
    {
        MOVING_AVERAGE
    }

    public enum FILTERPARA
    {
        AVE_1,
        AVE_4,
        AVE_16,
        AVE_64,
        AVE_256,
        AVE_1024,
        AVE_4096,
        AVE_16384,
        AVE_65536,
        AVE_262144
    }

    public enum DISPLAYUNIT
    {
        _0000_01UM
    }

    public enum MEASUREMODE
    {
        NORMAL,
        TRAN_1,
        TRAN_2,
        MRS
    }

    public enum REFLECTIONMODE
    {
        DIFFUSION,
        MIRROR
    }

    public enum CALCTARGET
    {
        PEAK_1,
        PEAK_2,
        PEAK_3,
        PEAK_4,
        PEAK_1_2,
        PEAK_1_3,
        PEAK_1_4,
        PEAK_2_3,
        PEAK_2_4,
        PEAK_3_4
    }

    public enum FLOATRESULT
    {
        VALID,
        RANGEOVER_P,
        RANGEOVER_N,
        WAITING,
        ALARM,
        INVALID
    }

    #endregion

    #region Structs

    public struct IN_ADDR
    {
        /// <summary>
        /// The address with its first octet in the low byte.
        /// </summary>
        public int S_addr;
    }

    public struct OPENPARAM_ETHERNET
    {
        public IN_ADDR IPAddress;
    }

    public struct FLOATVALUE_OUT
    {
        public FLOATRESULT FloatResult;
        public float value;
    }

    public struct FLOATVALUE
    {
        public FLOATRESULT FloatResult;
        public float value;
    }

    #endregion

    #region Constants

    /// <summary>
    /// Storage cycle multipliers of the sampling cycle, in the order of STORAGECYCLE.
    /// </summary>
    public static readonly double[] STORAGE_CYCLE_VALUES = { 1, 2, 5, 10, 20, 50, 100, 200, 500, 1000 };

    /// <summary>
    /// Sampling cycles in seconds, in the order of SAMPLINGCYCLE.
    /// </summary>
    private static readonly double[] SAMPLING_CYCLE_SECONDS = { 2.55e-6, 5e-6, 10e-6, 20e-6, 50e-6, 100e-6, 200e-6, 500e-6, 1e-3 };

    /// <summary>
    /// The head measures from -5000 µm to +5000 µm.
    /// </summary>
    private const double RANGE_UM = 5000;

    private const int PROFILE_POINTS = 2048;

    #endregion

    #region Fields

    private static object m_Lock = new object();
    private static Stopwatch m_Clock = Stopwatch.StartNew();
    private static Dictionary<string, object> m_Settings = new Dictionary<string, object>();
    private static double m_dTargetDistance;
    private static bool m_bIsOpen;
    private static bool m_bIsMeasuring;
    private static SAMPLINGCYCLE m_eSamplingCycle = SAMPLINGCYCLE._200USEC;
    private static STORAGECYCLE m_eStorageCycle = STORAGECYCLE._1;
    private static int m_nStorageLength;
    private static bool m_bIsStoring;
    private static double m_dNextStoreTime;
    private static List<double> m_aStored = new List<double>();

    #endregion

    #region Stand-in set-up

    /// <summary>
    /// The distance of the simulated target in micrometres.
    /// </summary>
    public static double TargetDistance
    {
        get { lock (m_Lock) { return m_dTargetDistance; } }
        set { lock (m_Lock) { Advance(); m_dTargetDistance = value; } }
    }

    /// <summary>
    /// Returns what the driver last wrote with a setting function, by the function's name
    /// without "Set" and the output or head number; null when nothing was written.
    /// </summary>
    public static object GetHeldSetting(string name, int index)
    {
        lock (m_Lock)
        {
            object value;
            m_Settings.TryGetValue(name + "/" + index, out value);
            return value;
        }
    }

    #endregion

    #region Device

    public static double SamplingCycleToSeconds(SAMPLINGCYCLE samplingCycle)
    {
        return SAMPLING_CYCLE_SECONDS[(int)samplingCycle];
    }

    /// <summary>
    /// Only a loopback address (first octet 127) has a sensor behind it.
    /// </summary>
    public static RC OpenDeviceETHER(ref OPENPARAM_ETHERNET openParam)
    {
        lock (m_Lock)
        {
            if ((openParam.IPAddress.S_addr & 0xFF) != 127)
            {
                return RC.ERR_OPEN;
            }
            m_bIsOpen = true;
            return RC.OK;
        }
    }

    /// <summary>
    /// The sensor goes on measuring and storing after the link closes.
    /// </summary>
    public static RC CloseDevice()
    {
        lock (m_Lock)
        {
            if (!m_bIsOpen)
            {
                return RC.ERR_NOT_OPEN;
            }
            m_bIsOpen = false;
            return RC.OK;
        }
    }

    public static RC StartMeasure()
    {
        lock (m_Lock)
        {
            if (!m_bIsOpen)
            {
                return RC.ERR_NOT_OPEN;
            }
            if (m_bIsMeasuring)
            {
                return RC.NAK_INVALID_STATE;
            }
            m_bIsMeasuring = true;
            m_dNextStoreTime = m_Clock.Elapsed.TotalSeconds;
            return RC.OK;
        }
    }

    public static RC StopMeasure()
    {
        lock (m_Lock)
        {
            if (!m_bIsOpen)
            {
                return RC.ERR_NOT_OPEN;
            }
            Advance();
            if (!m_bIsMeasuring)
            {
                return RC.NAK_INVALID_STATE;
            }
            m_bIsMeasuring = false;
            return RC.OK;
        }
    }

    #endregion

    #region Settings

    public static RC SetSamplingCycle(SAMPLINGCYCLE samplingCycle)
    {
        lock (m_Lock)
        {
            RC rc = Keep("SamplingCycle", 0, samplingCycle);
            if (rc == RC.OK)
            {
                m_eSamplingCycle = samplingCycle;
            }
            return rc;
        }
    }

    public static RC SetMedian(int outNo, MEDIAN median)
    {
        return Keep("Median", outNo, median);
    }

    public static RC SetFilter(int outNo, FILTERMODE filterMode, FILTERPARA filterPara)
    {
        lock (m_Lock)
        {
            Keep("FilterMode", outNo, filterMode);
            return Keep("Filter", outNo, filterPara);
        }
    }

    public static RC SetDisplayUnit(int outNo, DISPLAYUNIT displayUnit)
    {
        return Keep("DisplayUnit", outNo, displayUnit);
    }

    public static RC SetTolerance(int outNo, int upperLimit, int lowerLimit, int hysteresis)
    {
        return Keep("Tolerance", outNo, new int[] { upperLimit, lowerLimit, hysteresis });
    }

    /// <summary>
    /// Results of the output are mapped linearly so that input1 reads as output1 and input2 as
    /// output2.
    /// </summary>
    public static RC SetScaling(int outNo, int inputValue1, int outputValue1, int inputValue2, int outputValue2)
    {
        return Keep("Scaling", outNo, new int[] { inputValue1, outputValue1, inputValue2, outputValue2 });
    }

    public static RC SetZeroSingle(int outNo, int onOff)
    {
        return Keep("ZeroSingle", outNo, onOff);
    }

    public static RC SetReflectionMode(int headNo, REFLECTIONMODE reflectionMode)
    {
        return Keep("ReflectionMode", headNo, reflectionMode);
    }

    public static RC SetMeasureMode(int headNo, MEASUREMODE measureMode)
    {
        return Keep("MeasureMode", headNo, measureMode);
    }

    public static RC SetCalcTarget(int headNo, CALCTARGET calcTarget)
    {
        return Keep("CalcTarget", headNo, calcTarget);
    }

    public static RC SetSynchronization(int outNo, int onOff)
    {
        return Keep("Synchronization", outNo, onOff);
    }

    public static RC SetStorageTarget(int outNo, int onOff)
    {
        return Keep("StorageTarget", outNo, onOff);
    }

    public static RC SetDataStorage(int numStorage, STORAGECYCLE storageCycle)
    {
        lock (m_Lock)
        {
            if (m_bIsStoring)
            {
                return RC.NAK_INVALID_STATE;
            }
            RC rc = Keep("DataStorage", 0, new object[] { numStorage, storageCycle });
            if (rc == RC.OK)
            {
                m_nStorageLength = numStorage;
                m_eStorageCycle = storageCycle;
            }
            return rc;
        }
    }

    #endregion

    #region Measurement

    /// <summary>
    /// The target's distance in micrometres through the output's scaling. WAITING while not
    /// measuring, and RANGEOVER_P or RANGEOVER_N beyond the head's range.
    /// </summary>
    public static RC GetCalcDataSingle(int outNo, ref FLOATVALUE_OUT calcData)
    {
        lock (m_Lock)
        {
            if (!m_bIsOpen)
            {
                return RC.ERR_NOT_OPEN;
            }
            Advance();
            if (!m_bIsMeasuring)
            {
                calcData.FloatResult = FLOATRESULT.WAITING;
                calcData.value = 0;
            }
            else
            {
                FLOATVALUE result = Measure(outNo, m_dTargetDistance);
                calcData.FloatResult = result.FloatResult;
                calcData.value = result.value;
            }
            return RC.OK;
        }
    }

    /// <summary>
    /// Fills the profile with a peak whose position follows the target across the head's range,
    /// from point 0 at -5000 µm to the last point at +5000 µm.
    /// </summary>
    public static RC GetLight(int headNo, int peakNo, int[] measurePosition, byte[] waveData)
    {
        lock (m_Lock)
        {
            if (!m_bIsOpen)
            {
                return RC.ERR_NOT_OPEN;
            }
            double position = (PROFILE_POINTS - 1) * (m_dTargetDistance + RANGE_UM) / (2 * RANGE_UM);
            int nPeak = (int)Math.Round(Math.Max(0, Math.Min(PROFILE_POINTS - 1, position)));
            for (int n = 0; n < waveData.Length && n < PROFILE_POINTS; n++)
            {
                double distance = (n - nPeak) / 8.0;
                waveData[n] = (byte)Math.Round(255 * Math.Exp(-distance * distance));
            }
            measurePosition[0] = nPeak;
            return RC.OK;
        }
    }

    #endregion

    #region Data Storage

    public static RC DataStorageStart()
    {
        lock (m_Lock)
        {
            if (!m_bIsOpen)
            {
                return RC.ERR_NOT_OPEN;
            }
            if (m_bIsStoring)
            {
                return RC.NAK_INVALID_STATE;
            }
            m_bIsStoring = m_aStored.Count < m_nStorageLength;
            m_dNextStoreTime = m_Clock.Elapsed.TotalSeconds;
            return RC.OK;
        }
    }

    public static RC DataStorageStop()
    {
        lock (m_Lock)
        {
            if (!m_bIsOpen)
            {
                return RC.ERR_NOT_OPEN;
            }
            Advance();
            m_bIsStoring = false;
            return RC.OK;
        }
    }

    /// <summary>
    /// Clears the stored results; refused while storing.
    /// </summary>
    public static RC DataStorageInit()
    {
        lock (m_Lock)
        {
            if (!m_bIsOpen)
            {
                return RC.ERR_NOT_OPEN;
            }
            Advance();
            if (m_bIsStoring)
            {
                return RC.NAK_INVALID_STATE;
            }
            m_aStored.Clear();
            return RC.OK;
        }
    }

    /// <summary>
    /// storageStatus is non-zero while storing; numStored is the number of results stored.
    /// </summary>
    public static RC DataStorageGetStatus(ref int storageStatus, ref int numStored)
    {
        lock (m_Lock)
        {
            if (!m_bIsOpen)
            {
                return RC.ERR_NOT_OPEN;
            }
            Advance();
            storageStatus = m_bIsStoring ? 1 : 0;
            numStored = m_aStored.Count;
            return RC.OK;
        }
    }

    public static RC DataStorageGetData(int outNo, int numOutBuffer, FLOATVALUE[] outBuffer, ref int numReceived)
    {
        lock (m_Lock)
        {
            if (!m_bIsOpen)
            {
                return RC.ERR_NOT_OPEN;
            }
            Advance();
            numReceived = Math.Min(Math.Min(numOutBuffer, outBuffer.Length), m_aStored.Count);
            for (int n = 0; n < numReceived; n++)
            {
                outBuffer[n] = Measure(outNo, m_aStored[n]);
            }
            return RC.OK;
        }
    }

    #endregion

    #region Helper Methods

    private static RC Keep(string name, int index, object value)
    {
        lock (m_Lock)
        {
            if (!m_bIsOpen)
            {
                return RC.ERR_NOT_OPEN;
            }
            m_Settings[name + "/" + index] = value;
            return RC.OK;
        }
    }

    private static FLOATVALUE Measure(int outNo, double distance)
    {
        FLOATVALUE result = new FLOATVALUE();
        if (distance > RANGE_UM)
        {
            result.FloatResult = FLOATRESULT.RANGEOVER_P;
        }
        else if (distance < -RANGE_UM)
        {
            result.FloatResult = FLOATRESULT.RANGEOVER_N;
        }
        else
        {
            object scaling;
            m_Settings.TryGetValue("Scaling/" + outNo, out scaling);
            int[] s = scaling as int[];
            if (s != null && s[2] != s[0])
            {
                distance = s[1] + (distance - s[0]) * (s[3] - s[1]) / (s[2] - s[0]);
            }
            result.FloatResult = FLOATRESULT.VALID;
            result.value = (float)distance;
        }
        return result;
    }

    /// <summary>
    /// Stores the results due since the last call: one per storage interval while storing and
    /// measuring, until the set length is reached. With the TIMING cycle nothing is stored, as no
    /// external trigger reaches the stand-in.
    /// </summary>
    private static void Advance()
    {
        if (!m_bIsStoring || !m_bIsMeasuring || m_eStorageCycle == STORAGECYCLE.TIMING)
        {
            return;
        }
        double interval = SamplingCycleToSeconds(m_eSamplingCycle) * STORAGE_CYCLE_VALUES[(int)m_eStorageCycle];
        double now = m_Clock.Elapsed.TotalSeconds;
        while (m_dNextStoreTime <= now && m_aStored.Count < m_nStorageLength)
        {
            m_aStored.Add(m_dTargetDistance);
            m_dNextStoreTime += interval;
        }
        if (m_aStored.Count >= m_nStorageLength)
        {
            m_bIsStoring = false;
        }
    }

    #endregion
}
