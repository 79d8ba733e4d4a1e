/*
 * Exercises the XCD stage driver against an XcdController endpoint built for each test, which the
 * tests also query directly for user variables, outputs, configuration and flash erase counts. The
 * constructor sets loopback and a speed of 0.1 and counts NewValues events. The Connect helper
 * waits for the first of those events. Move sets an axis set point and waits for IsAtSetPoint, and
 * positions are read from the axis Parameter under a lock on it. Dispose disconnects the driver
 * before disposing the controller.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using JalviRel.CommsLibrary;
using JalviRel.DeviceInterface.ZenviraXCD;
using JalviRel.ScanDevices;
using Xunit;

namespace JalviRel.DeviceInterface.Tests
{
    /// <summary>
    /// Tests sharing XcdController state share this collection, so they never run side by side.
    /// </summary>
    [Collection("XcdController")]
    public class XCDTests : IDisposable
    {
        /// <summary>
        /// These are controller channel numbers for each axis, passed to GetParameter,
        /// GetConfiguration and GetFlashErases.
        /// </summary>
        private const int X = 1;
        private const int Y = 2;
        private const int Z = 3;
        private const int IO_DIRECTION = 905;

        private XcdController m_Controller = new XcdController(0x01);
        private XCD m_Xcd = new XCD();
        /// <summary>
        /// Connect compares against this count to see the first status arrive after connecting.
        /// </summary>
        private int m_nNewValues;

        public XCDTests()
        {
            Settings.IPAddress = IPAddress.Loopback;
            // Tests that need to watch motion in progress lower the speed again before connecting.
            Settings.Speed = 0.1;
            m_Xcd.NewValues += (sender, e) => m_nNewValues++;
        }

        public void Dispose()
        {
            m_Xcd.Disconnect();
            // The driver is disconnected before the controller it talks to is disposed.
            m_Controller.Dispose();
        }

        private XcdSettings Settings
        {
            get { return (XcdSettings)m_Xcd.Settings; }
        }

        private Parameter Axis(XCD.EParamAxis axis)
        {
            return m_Xcd.Parameters[(int)axis];
        }

        private double Position(XCD.EParamAxis axis)
        {
            lock (Axis(axis)) { return Axis(axis).Values["Position"]; }
        }

        private float UserVariable(int nChannel, int nVariable)
        {
            // User variables are consecutive parameter numbers from USER_VARIABLE_00, and the
            // tests read them to see the arguments written for a move.
            return m_Controller.GetParameter(nChannel, XcdController.USER_VARIABLE_00 + nVariable);
        }

        /// <summary>
        /// Connects and waits for the first status, which the first move needs.
        /// </summary>
        private void Connect()
        {
            int nBefore = m_nNewValues;
            m_Xcd.Connect();
            Assert.True(Wait.For(() => m_nNewValues > nBefore, 2000));
        }

        private void Move(XCD.EParamAxis axis, double dSetPoint)
        {
            Axis(axis).SetPoint = dSetPoint;
            Assert.True(Wait.For(() => Axis(axis).IsAtSetPoint, 5000));
        }

        [Fact]
        public void SettingsEditAndRoundTrip()
        {
            XcdSettings settings = (XcdSettings)new XCD().Settings;
            Assert.Equal(IPAddress.Parse("192.168.10.11"), settings.IPAddress);
            Assert.Equal(5e-3, settings.Speed);

            // Edits go through converters as a property grid would, then must survive
            // serialisation into another driver.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(Settings);
            properties["IPAddress"].SetValue(Settings, properties["IPAddress"].Converter.ConvertFromInvariantString("127.0.0.7"));
            properties["Speed"].SetValue(Settings, properties["Speed"].Converter.ConvertFromInvariantString("0.01"));
            Assert.Throws<FormatException>(() => properties["IPAddress"].Converter.ConvertFromInvariantString("127.0.x.7"));

            XCD copy = new XCD();
            copy.SerialisedSettings = m_Xcd.SerialisedSettings;
            Assert.Equal(IPAddress.Parse("127.0.0.7"), ((XcdSettings)copy.Settings).IPAddress);
            Assert.Equal(0.01, ((XcdSettings)copy.Settings).Speed);
        }

        [Fact]
        public void ConnectInitialisesAndReflashesOnlyWhenTheProgramDiffers()
        {
            Connect();
            // After a first connect the test expects PowerSupplies 7, trigger polarity 0 and the
            // listed IO direction values on each channel.
            Assert.Equal(7, m_Controller.PowerSupplies);
            Assert.Equal(0, m_Controller.TriggerPolarity);
            Assert.Equal(new[] { 0x0Du, 0x0Du, 0x09u }, new[] { X, Y, Z }.Select(n => m_Controller.GetConfiguration(n, IO_DIRECTION)));
            // Each channel's flash is erased once on first connect. It stays at 1 after
            // reconnecting, because the program already on the controller matches.
            Assert.Equal(new[] { 1, 1, 1 }, new[] { X, Y, Z }.Select(n => m_Controller.GetFlashErases(n)));
            // These values come from the controller at connect.
            Assert.Equal(EElectrometerModel.HighSpeed, Settings.ElectrometerModel);
            Assert.Equal(EElectrometerGain.x1, Settings.ElectrometerGain);
            Assert.False(Settings.LaserEnabled);
            Assert.False(Settings.PiezoEnabled);

            m_Xcd.Disconnect();
            Assert.False(m_Xcd.IsConnected);
            Connect();
            Assert.Equal(new[] { 1, 1, 1 }, new[] { X, Y, Z }.Select(n => m_Controller.GetFlashErases(n)));
        }

        [Fact]
        public void ConnectFailsWhereNothingAnswers()
        {
            Settings.IPAddress = IPAddress.Parse("127.0.0.2");
            DeviceUserMsgException ex = Assert.Throws<DeviceUserMsgException>(() => m_Xcd.Connect());
            Assert.Equal("Failed to communicate with Motion controller CPU", ex.Message);
            Assert.False(m_Xcd.IsConnected);
        }

        [Fact]
        public void MovesTravelAndClipToTheRange()
        {
            Settings.Speed = 0.05;
            Connect();
            double dMidway = double.NaN;
            // The handler records any position strictly between start and target. A value there
            // shows the move passes through intermediate positions and does not jump.
            m_Xcd.NewValues += (sender, e) =>
            {
                double dPosition = Position(XCD.EParamAxis.X);
                if (dPosition > 0 && dPosition < 0.05)
                {
                    dMidway = dPosition;
                }
            };
            Move(XCD.EParamAxis.X, 0.05);
            Assert.False(double.IsNaN(dMidway));
            Assert.Equal(0.05, Position(XCD.EParamAxis.X), 6);

            // 0.15 lies above Z's range and is clipped: user variable 0 receives 100, the clipped
            // 0.1 scaled by 1000, and the axis stops at 0.1.
            Move(XCD.EParamAxis.Z, 0.15);
            Assert.Equal(100, UserVariable(Z, 0));
            Assert.Equal(0.1, Position(XCD.EParamAxis.Z), 6);
            // Likewise, -0.01 on Y is clipped up to 0.
            Move(XCD.EParamAxis.Y, -0.01);
            Assert.Equal(0, UserVariable(Y, 0));
        }

        [Fact]
        public void TriggeringReachesTheMoveArguments()
        {
            Connect();
            m_Xcd.TriggerMode = ETriggerMode.Triggered;
            m_Xcd.TriggerStart = 0.01;
            m_Xcd.TriggerEnd = 0;
            m_Xcd.TriggerStep = 0.001;
            // The count includes both ends: |0 - 0.01| / 0.001 + 1 = 11.
            Assert.Equal(11, m_Xcd.TriggerCount);
            Move(XCD.EParamAxis.X, 0.02);
            // The test expects set point 0.02 and trigger start 0.01, scaled by 1000, as 20 and
            // 10, and the count 11 last.
            Assert.Equal(new[] { 20f, 1, 10, -1, 11 }, Enumerable.Range(0, 5).Select(n => UserVariable(X, n)));

            m_Xcd.TriggerMode = ETriggerMode.Stepped;
            m_Xcd.TriggerEnd = 0.03;
            Move(XCD.EParamAxis.Y, 0.01);
            // In Stepped mode, set point 0.01 appears as 10 and the second variable changes from 1
            // to 2.
            Assert.Equal(new[] { 10f, 2, 10, 20, 1 }, Enumerable.Range(0, 5).Select(n => UserVariable(Y, n)));

            m_Xcd.TriggerMode = ETriggerMode.Off;
            Move(XCD.EParamAxis.Y, 0.02);
            // With triggering off, the second variable returns to 0.
            Assert.Equal(0, UserVariable(Y, 1));

            m_Xcd.TriggerMode = ETriggerMode.Triggered;
            m_Xcd.TriggerStep = 0;
            // A zero step is refused as soon as the set point is written.
            Assert.Equal("TriggerStep is too small", Assert.Throws<ArgumentException>(() => Axis(XCD.EParamAxis.Z).SetPoint = 0.01).Message);
        }

        [Fact]
        public void HomingHomesEachAxisAndMovesToTheInitialPosition()
        {
            Connect();
            Assert.False(m_Xcd.IsHomingDone);
            // IsHomingDone is already set when DoHoming returns, while the moves to the initial
            // position are awaited afterwards.
            m_Xcd.DoHoming();
            Assert.True(m_Xcd.IsHomingDone);
            // HOMED_INITIAL_POSITION is a controller value, so it is divided by 1000 to compare
            // with positions.
            Assert.True(Wait.For(() => new[] { XCD.EParamAxis.X, XCD.EParamAxis.Y, XCD.EParamAxis.Z }
                .All(axis => Math.Abs(Position(axis) - XcdController.HOMED_INITIAL_POSITION / 1000.0) < 1e-6), 2000));
        }

        [Fact]
        public void HaltStopsAllAxes()
        {
            int nErrors = 0;
            // Halting must not be reported as an error by any axis that implements IDeviceError.
            m_Xcd.Parameters.OfType<IDeviceError>().ToList().ForEach(axis => axis.DeviceErrorOccurred += (sender, e) => nErrors++);
            // At speed 0.01, both moves are still far from 0.1 when the halt arrives.
            Settings.Speed = 0.01;
            Connect();
            Axis(XCD.EParamAxis.X).SetPoint = 0.1;
            Axis(XCD.EParamAxis.Y).SetPoint = 0.1;
            Assert.True(Wait.For(() => Position(XCD.EParamAxis.Y) > 0, 3000));
            m_Xcd.Halt();
            double dX = Position(XCD.EParamAxis.X);
            System.Threading.Thread.Sleep(300);
            // X must hold within 1e-6 over 300 ms after Halt, and Y must have stopped part way,
            // between 0.0001 and 0.05.
            Assert.InRange(Position(XCD.EParamAxis.X), dX - 1e-6, dX + 1e-6);
            Assert.InRange(Position(XCD.EParamAxis.Y), 0.0001, 0.05);
            Assert.Equal(0, nErrors);

            // A halt does not block later moves.
            Move(XCD.EParamAxis.X, 0.03);
            Assert.Equal(0.03, Position(XCD.EParamAxis.X), 4);
        }

        [Fact]
        public void OutputsFollowTheSettingsAndReadBack()
        {
            Connect();
            Settings.ElectrometerGain = EElectrometerGain.x1000;
            Settings.LaserEnabled = true;
            Settings.PiezoEnabled = true;
            // With these settings, only X's IO3 reads 1; IO3 on Y and Z and IO2 on X and Y stay 0.
            Assert.Equal(new[] { 1f, 0, 0 }, new[] { X, Y, Z }.Select(n => m_Controller.GetParameter(n, XcdController.IO3)));
            Assert.Equal(0, m_Controller.GetParameter(X, XcdController.IO2));
            Assert.Equal(0, m_Controller.GetParameter(Y, XcdController.IO2));

            m_Xcd.Disconnect();
            // Changes made while disconnected are replaced at connect by the state read back from
            // the controller.
            Settings.ElectrometerGain = EElectrometerGain.x1;
            Settings.LaserEnabled = false;
            Connect();
            Assert.Equal(EElectrometerGain.x1000, Settings.ElectrometerGain);
            Assert.True(Settings.LaserEnabled);
            Assert.True(Settings.PiezoEnabled);
        }

        [Fact]
        public void UnitIdAndLicenceData()
        {
            Connect();
            // The unit ID is the controller's serial number, and licence data is empty until
            // stored.
            Assert.Equal(XcdController.SERIAL_NUMBER, m_Xcd.GetUnitID());
            Assert.Empty(m_Xcd.GetLicenseData());
            // 58 bytes of varied values, so truncated or reordered storage would fail the
            // comparison.
            byte[] licence = Enumerable.Range(0, 58).Select(n => (byte)(n * 41 + 3)).ToArray();
            m_Xcd.StoreLicenseData(licence);
            Assert.Equal(licence, m_Xcd.GetLicenseData());
        }

        [Fact]
        public void SearchFindsTheControllerAndSetAddressTakesEffect()
        {
            // SearchAddress is static. Pointing it at loopback makes Search list this controller
            // by address under the name XCD.
            CommsEthernet.SearchAddress = "127.0.0.1";
            Assert.Equal("XCD (127.0.0.1)", m_Xcd.Search()["127.0.0.1"]);

            Settings.IPAddress = IPAddress.Parse("127.0.0.2");
            // SetAddress parses the text into Settings.IPAddress, and malformed text throws
            // FormatException.
            m_Xcd.SetAddress("127.0.0.1");
            Assert.Equal(IPAddress.Loopback, Settings.IPAddress);
            Assert.Throws<FormatException>(() => m_Xcd.SetAddress("127.0.x.1"));
            Connect();
            Assert.True(m_Xcd.IsConnected);
        }

        [Fact]
        public void TuningRunsTheRoutineAndReturnsItsValues()
        {
            Connect();
            // The test expects six values back: 2, 245 and 1 first, the fourth anywhere from 2.4
            // to 6.0, and 0 and 65 last.
            double[] values = m_Xcd.RunTuningTest(XCD.EParamAxis.X, 10, 60, 5, 2, 1);
            Assert.Equal(6, values.Length);
            Assert.Equal(new[] { 2.0, 245.0, 1.0 }, values.Take(3));
            Assert.InRange(values[3], 2.4, 6.0);
            Assert.Equal(new[] { 0.0, 65.0 }, values.Skip(4));
        }
    }
}
