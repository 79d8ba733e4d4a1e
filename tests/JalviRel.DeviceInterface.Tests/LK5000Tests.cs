/*
 * Exercises the LK5000 laser driver against the LKIF2 layer: LKIF2.TargetDistance sets what the
 * sensor measures, and LKIF2.GetHeldSetting reads back what the driver wrote. Each test gets a
 * fresh LK5000 whose settings point at loopback, and a test that needs the device calls Connect
 * itself; Dispose disconnects afterwards. Measured values come from Parameters[0] under a lock on
 * that parameter. Asynchronous results are awaited with Wait.For.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using JalviRel.DeviceInterface.Keyence;
using JalviRel.ScanDevices;
using Xunit;

namespace JalviRel.DeviceInterface.Tests
{
    /// <summary>
    /// Tests that touch the static LKIF2 state share this collection, so xUnit never runs them side
    /// by side.
    /// </summary>
    [Collection("LKIF2")]
    public class LK5000Tests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test starts with a driver on default
        /// settings.
        /// </summary>
        private LK5000 m_Laser = new LK5000();

        public LK5000Tests()
        {
            // Loopback is where Connect is expected to succeed. TargetDistance is static and
            // outlives a test, so it is reset before each test sets its own.
            Settings.IPAddress = IPAddress.Loopback;
            LKIF2.TargetDistance = 0;
        }

        public void Dispose()
        {
            // Runs after every test, failed ones included, so an open connection cannot carry into
            // the next test.
            m_Laser.Disconnect();
        }

        private LK5000Settings Settings
        {
            get { return (LK5000Settings)m_Laser.Settings; }
        }

        private double Distance
        {
            // Driver threads update these values while a test polls, so the read takes a lock on
            // the parameter object.
            get { lock (m_Laser.Parameters[0]) { return m_Laser.Parameters[0].Values["Distance"]; } }
        }

        [Fact]
        public void SettingsEditAndRoundTrip()
        {
            LK5000 laser = new LK5000();
            LK5000Settings settings = (LK5000Settings)laser.Settings;
            Assert.Equal(IPAddress.Parse("192.168.10.10"), settings.IPAddress);
            Assert.Equal(ELaserFilerLength._256, settings.FilterLengthStep);
            Assert.Equal(ELaserFilerLength._4, settings.FilterLengthSweep);

            // Edits go through TypeDescriptor and each property's converter, as a property grid
            // would, so string parsing is covered as well as the setters.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(settings);
            properties["IPAddress"].SetValue(settings, properties["IPAddress"].Converter.ConvertFromInvariantString("127.0.0.5"));
            properties["MeasurementMode"].SetValue(settings, properties["MeasurementMode"].Converter.ConvertFromInvariantString("TransparentTop"));
            settings.FilterLengthSweep = ELaserFilerLength._64;
            // A malformed address fails in the converter with FormatException before any setter
            // runs.
            Assert.Throws<FormatException>(() => properties["IPAddress"].Converter.ConvertFromInvariantString("127.0.x.5"));

            LK5000 copy = new LK5000();
            copy.SerialisedSettings = laser.SerialisedSettings;
            LK5000Settings copied = (LK5000Settings)copy.Settings;
            Assert.Equal(IPAddress.Parse("127.0.0.5"), copied.IPAddress);
            Assert.Equal(ELaserMeasureMode.TransparentTop, copied.MeasurementMode);
            Assert.Equal(ELaserFilerLength._64, copied.FilterLengthSweep);

            // An empty string clears the settings to null and serialises back as empty.
            copy.SerialisedSettings = "";
            Assert.Null(copy.Settings);
            Assert.Equal("", copy.SerialisedSettings);
        }

        [Fact]
        public void ValidationCanRefuseASetting()
        {
            // Only ReflectivityMode is cancelled. A cancelled change throws ArgumentException
            // naming the property and keeps the old value, Diffuse.
            Settings.ValidatingSetting += (sender, e) => e.Cancel = e.PropertyName == "ReflectivityMode";
            ArgumentException ex = Assert.Throws<ArgumentException>(() => Settings.ReflectivityMode = ELaserReflectionMode.Mirror);
            Assert.Equal("ReflectivityMode", ex.ParamName);
            Assert.Equal(ELaserReflectionMode.Diffuse, Settings.ReflectivityMode);
        }

        [Fact]
        public void ConnectsAtLoopbackAndFailsElsewhere()
        {
            m_Laser.Connect();
            Assert.True(m_Laser.IsConnected);
            m_Laser.Disconnect();
            Assert.False(m_Laser.IsConnected);

            Settings.IPAddress = IPAddress.Parse("192.168.10.10");
            // The default address is expected to be unreachable, so Connect throws and IsConnected
            // stays false.
            DeviceUserMsgException ex = Assert.Throws<DeviceUserMsgException>(() => m_Laser.Connect());
            Assert.Equal("Failed to connect to OSP device.", ex.Message);
            Assert.False(m_Laser.IsConnected);
        }

        [Fact]
        public void DistanceFollowsTheTarget()
        {
            int nNewValues = 0;
            int nSetPointReached = 0;
            m_Laser.NewValues += (sender, e) => nNewValues++;
            m_Laser.SetPointReached += (sender, e) => nSetPointReached++;
            // The target is set before Connect, and a target of 1500 is expected to read back as a
            // Distance of 0.0015.
            LKIF2.TargetDistance = 1500;
            m_Laser.Connect();

            Assert.True(Wait.For(() => Math.Abs(Distance - 0.0015) < 1e-9, 2000));
            LKIF2.TargetDistance = 6000;
            // Targets of 6000 and -6000 are out of range and read as positive and negative
            // infinity rather than a clipped number.
            Assert.True(Wait.For(() => double.IsPositiveInfinity(Distance), 2000));
            LKIF2.TargetDistance = -6000;
            Assert.True(Wait.For(() => double.IsNegativeInfinity(Distance), 2000));
            Assert.True(nNewValues >= 3);

            // The count is taken first, so only a SetPointReached raised after this set point
            // satisfies the wait.
            int nReachedBefore = nSetPointReached;
            m_Laser.Parameters[0].SetPoint = 0.001;
            Assert.True(Wait.For(() => nSetPointReached > nReachedBefore && m_Laser.Parameters[0].IsAtSetPoint, 2000));
        }

        [Fact]
        public void DataStorageStoresAtTheInterval()
        {
            int nFinished = 0;
            m_Laser.DataStorageFinished += (sender, e) => nFinished++;
            LKIF2.TargetDistance = 250;
            m_Laser.Connect();
            m_Laser.DataStorageClear();

            // Interval 0.001 with 50 points and no trigger runs on its own until all 50 are
            // stored, then raises DataStorageFinished.
            m_Laser.DataStorageStart(ETriggerMode.None, 0.001, 50);
            Assert.False(m_Laser.DataStorageStopped);
            Assert.True(Wait.For(() => nFinished == 1, 3000));
            // Element 1 of the held DataStorage setting indexes STORAGE_CYCLE_VALUES. The expected
            // 5 matches CalcStorageCycle's result for 0.001 at 200 µs.
            Assert.Equal(5.0, LKIF2.STORAGE_CYCLE_VALUES[(int)((object[])LKIF2.GetHeldSetting("DataStorage", 0))[1]]);
            float[] data = m_Laser.DataStorageGetData();
            Assert.Equal(50, data.Length);
            // Each stored value is the target 250 scaled as Distance is, 0.00025, checked to six
            // decimals.
            Assert.All(data, value => Assert.Equal(0.00025, value, 6));

            m_Laser.DataStorageClear();
            Assert.Empty(m_Laser.DataStorageGetData());
            // External trigger accepts interval 0. With no trigger arriving, storage keeps running
            // until DataStorageStop, which still raises DataStorageFinished and leaves no values.
            m_Laser.DataStorageStart(ETriggerMode.External, 0, 10);
            System.Threading.Thread.Sleep(300);
            Assert.False(m_Laser.DataStorageStopped);
            m_Laser.DataStorageStop();
            Assert.True(Wait.For(() => nFinished == 2, 2000));
            Assert.Equal(0, m_Laser.DataStorageCount);
        }

        [Fact]
        public void DataStorageRefusesWhatTheSensorCannotDo()
        {
            Assert.Equal("Trigger Mode Start is not supported",
                Assert.Throws<NotSupportedException>(() => m_Laser.DataStorageStart(ETriggerMode.Start, 0.001, 10)).Message);
            Assert.Equal("Trigger Mode Duration is not supported",
                Assert.Throws<NotSupportedException>(() => m_Laser.DataStorageStart(ETriggerMode.Duration, 0.001, 10)).Message);
            // Interval 0 is refused without an external trigger.
            Assert.Throws<ArgumentOutOfRangeException>(() => m_Laser.DataStorageStart(ETriggerMode.None, 0, 10));
        }

        [Fact]
        public void StorageCycleIsTheNearestWithinTheError()
        {
            // Interval divided by the 200 µs sampling cycle gives the storage cycle: 0.0002 gives
            // 1, 0.001 gives 5, 0.2 gives 1000.
            Assert.Equal(LKIF2.STORAGECYCLE._1, LK5000.CalcStorageCycle(LKIF2.SAMPLINGCYCLE._200USEC, 0.0002, 1e-3));
            Assert.Equal(LKIF2.STORAGECYCLE._5, LK5000.CalcStorageCycle(LKIF2.SAMPLINGCYCLE._200USEC, 0.001, 1e-3));
            Assert.Equal(LKIF2.STORAGECYCLE._1000, LK5000.CalcStorageCycle(LKIF2.SAMPLINGCYCLE._200USEC, 0.2, 1e-3));
            // 0.0013 gives 6.5 and 0.5 gives 2500. No cycle is expected within the 1e-3 error for
            // either, so both throw.
            Assert.Equal("No Storage Cycle found for given interval",
                Assert.Throws<NotSupportedException>(() => LK5000.CalcStorageCycle(LKIF2.SAMPLINGCYCLE._200USEC, 0.0013, 1e-3)).Message);
            Assert.Throws<NotSupportedException>(() => LK5000.CalcStorageCycle(LKIF2.SAMPLINGCYCLE._200USEC, 0.5, 1e-3));
        }

        [Fact]
        public void SettingsChangedWhileConnectedReachTheSensor()
        {
            m_Laser.Connect();
            // Connect writes the current settings, so the default step and sweep lengths appear as
            // AVE_256 in filter slot 0 and AVE_4 in slot 1.
            Assert.Equal(LKIF2.FILTERPARA.AVE_256, LKIF2.GetHeldSetting("Filter", 0));
            Assert.Equal(LKIF2.FILTERPARA.AVE_4, LKIF2.GetHeldSetting("Filter", 1));

            // While connected, each setter is expected to reach the sensor at once, with no
            // separate apply step.
            Settings.MeasurementMode = ELaserMeasureMode.TransparentBottom;
            Settings.ReflectivityMode = ELaserReflectionMode.Mirror;
            Settings.PeakDetectionMode = ELaserPeakCalc.Peak_2_4;
            Settings.FilterLengthStep = ELaserFilerLength._1024;
            Settings.FilterLengthSweep = ELaserFilerLength._16;

            // The enum names differ between the two sides: TransparentBottom maps to TRAN_1 and
            // Thickness to MRS.
            Assert.Equal(LKIF2.MEASUREMODE.TRAN_1, LKIF2.GetHeldSetting("MeasureMode", 0));
            Assert.Equal(LKIF2.REFLECTIONMODE.MIRROR, LKIF2.GetHeldSetting("ReflectionMode", 0));
            Assert.Equal(LKIF2.CALCTARGET.PEAK_2_4, LKIF2.GetHeldSetting("CalcTarget", 0));
            Assert.Equal(LKIF2.FILTERPARA.AVE_1024, LKIF2.GetHeldSetting("Filter", 0));
            Assert.Equal(LKIF2.FILTERPARA.AVE_16, LKIF2.GetHeldSetting("Filter", 1));

            Settings.MeasurementMode = ELaserMeasureMode.Thickness;
            Assert.Equal(LKIF2.MEASUREMODE.MRS, LKIF2.GetHeldSetting("MeasureMode", 0));

            m_Laser.Disconnect();
            // Reconnecting sends the edited filter lengths again, not the defaults.
            m_Laser.Connect();
            Assert.Equal(LKIF2.FILTERPARA.AVE_1024, LKIF2.GetHeldSetting("Filter", 0));
            Assert.Equal(LKIF2.FILTERPARA.AVE_16, LKIF2.GetHeldSetting("Filter", 1));
        }

        [Fact]
        public void LightProfilePeakFollowsTheTarget()
        {
            m_Laser.Connect();
            LKIF2.TargetDistance = -2500;
            int[] near = m_Laser.GetLightProfile();
            LKIF2.TargetDistance = 2500;
            int[] far = m_Laser.GetLightProfile();

            // A profile has 2048 points. A target of -2500 puts the brightest point within 500 to
            // 535 and +2500 within 1510 to 1545, so the peak index rises with distance.
            Assert.Equal(2048, near.Length);
            int nNearPeak = Array.IndexOf(near, near.Max());
            int nFarPeak = Array.IndexOf(far, far.Max());
            Assert.InRange(nNearPeak, 500, 535);
            Assert.InRange(nFarPeak, 1510, 1545);
        }
    }
}
