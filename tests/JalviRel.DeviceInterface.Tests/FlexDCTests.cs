/*
 * Runs FlexDC against two simulated controllers registered on loopback addresses, one answering as
 * the X-Y controller and one as the Z controller. xUnit builds a new instance for each test, so
 * every test gets fresh simulators and a fresh FlexDC. The constructor points the settings at the
 * simulators, and Dispose disconnects afterwards. The tests drive the device through settings,
 * axis set points and trigger properties, then check the results in the simulators' arrays,
 * outputs, motor state and download counts, and in the positions the device reports.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using JalviRel.DeviceInterface.Zenvira;
using JalviRel.DeviceInterface.ZenviraXCD;
using JalviRel.ScanDevices;
using SCSERVEREXELib;
using Xunit;

namespace JalviRel.DeviceInterface.Tests
{
    /// <summary>
    /// Tests in this collection run one at a time, so the loopback addresses the simulators
    /// register are never claimed twice.
    /// </summary>
    [Collection("SCServer")]
    public class FlexDCTests : IDisposable
    {
        private const short AXIS_X = 88;
        private const short AXIS_Y = 89;
        private const short ARRAY_AR = 0;
        private const short ARRAY_PA = 5;
        private const short ARRAY_PG = 11;

        private SimulatedController m_XY = SimulatedController.Register(IPAddress.Parse("127.0.0.21"), 11111111, 0);
        /// <summary>
        /// ConnectRefusesWrongAndMissingControllers shows that this simulator, registered with
        /// 0x0002, is identified as a Z controller.
        /// </summary>
        private SimulatedController m_Z = SimulatedController.Register(IPAddress.Parse("127.0.0.22"), 22222222, 0x0002);
        private FlexDC m_FlexDC = new FlexDC();

        /// <summary>
        /// Speed 0.1 keeps simulated moves fast. Tests that need to see intermediate positions
        /// lower it before connecting.
        /// </summary>
        public FlexDCTests()
        {
            Settings.IPAddressXY = IPAddress.Parse("127.0.0.21");
            Settings.IPAddressZ = IPAddress.Parse("127.0.0.22");
            Settings.Speed = 0.1;
        }

        public void Dispose()
        {
            m_FlexDC.Disconnect();
        }

        private FlexDCSettings Settings
        {
            get { return (FlexDCSettings)m_FlexDC.Settings; }
        }

        private Parameter Axis(FlexDC.EParamAxis axis)
        {
            return m_FlexDC.Parameters[(int)axis];
        }

        private double Position(FlexDC.EParamAxis axis)
        {
            // Holds the parameter's monitor while reading, so this read is serialised with any
            // other code that locks the same object, including calls from the NewValues handler.
            lock (Axis(axis)) { return Axis(axis).Values["Position"]; }
        }

        [Fact]
        public void SettingsEditAndRoundTrip()
        {
            // A separate instance is used so the defaults are seen before the constructor's
            // overrides.
            FlexDCSettings settings = (FlexDCSettings)new FlexDC().Settings;
            Assert.Equal(IPAddress.Parse("192.168.10.11"), settings.IPAddressXY);
            Assert.Equal(IPAddress.Parse("192.168.10.12"), settings.IPAddressZ);
            Assert.Equal(0.005, settings.Speed);

            // Edits go through the type descriptor and its converters, the same path a property
            // grid takes, so converter parsing and validation are exercised too.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(Settings);
            properties["IPAddressZ"].SetValue(Settings, properties["IPAddressZ"].Converter.ConvertFromInvariantString("127.0.0.30"));
            Assert.Throws<FormatException>(() => properties["IPAddressXY"].Converter.ConvertFromInvariantString("127.0.x.5"));

            // The copy carries both the constructor's X-Y address and the address edited above, so
            // serialisation reflects live edits.
            FlexDC copy = new FlexDC();
            copy.SerialisedSettings = m_FlexDC.SerialisedSettings;
            FlexDCSettings copied = (FlexDCSettings)copy.Settings;
            Assert.Equal(IPAddress.Parse("127.0.0.21"), copied.IPAddressXY);
            Assert.Equal(IPAddress.Parse("127.0.0.30"), copied.IPAddressZ);
            Assert.Equal(0.1, copied.Speed);
        }

        [Fact]
        public void ConnectDownloadsTheMacroOnceAndReadsTheOutputs()
        {
            // The outputs are set before connecting, so the settings asserted below can only have
            // come from reading them back.
            m_XY.Outputs = 0x0002;
            m_Z.Outputs = 0x0021;
            m_FlexDC.Connect();
            Assert.True(m_FlexDC.IsConnected);
            Assert.Equal(1, m_XY.DownloadCount);
            Assert.Equal(1, m_Z.DownloadCount);
            Assert.Contains("#MOVE_Z", m_Z.Program);
            Assert.Equal(EElectrometerModel.Standard, Settings.ElectrometerModel);
            Assert.Equal(EElectrometerGain.x100, Settings.ElectrometerGain);
            Assert.False(Settings.LaserEnabled);
            Assert.True(Settings.PiezoEnabled);

            m_FlexDC.Disconnect();
            Assert.False(m_FlexDC.IsConnected);
            // Reconnecting to the same simulators does not download the macro again; both download
            // counts stay at 1.
            m_FlexDC.Connect();
            Assert.Equal(1, m_XY.DownloadCount);
            Assert.Equal(1, m_Z.DownloadCount);
        }

        [Fact]
        public void ConnectRefusesWrongAndMissingControllers()
        {
            // The addresses are swapped, so the X-Y slot reaches the Z controller and Connect
            // refuses it with a user message.
            Settings.IPAddressXY = IPAddress.Parse("127.0.0.22");
            Settings.IPAddressZ = IPAddress.Parse("127.0.0.21");
            DeviceUserMsgException ex = Assert.Throws<DeviceUserMsgException>(() => m_FlexDC.Connect());
            Assert.Equal("The controller at 'IP Address X-Y' is a Z Controller. Please check the settings.", ex.Message);
            Assert.False(m_FlexDC.IsConnected);

            Settings.IPAddressXY = IPAddress.Parse("127.0.0.21");
            // No simulator is registered at this address, so any exception counts and the device
            // must stay disconnected.
            Settings.IPAddressZ = IPAddress.Parse("127.0.0.23");
            Assert.ThrowsAny<Exception>(() => m_FlexDC.Connect());
            Assert.False(m_FlexDC.IsConnected);
            // A failed connect leaves the homing flag as it was in a fresh instance.
            Assert.True(m_FlexDC.IsHomingDone);
        }

        [Fact]
        public void MovesTravelToTheSetPointAndStopAtTheSoftLimit()
        {
            Settings.Speed = 0.02;
            bool bNewValues = false;
            double dMidway = double.NaN;
            // Keeping a position strictly between 0 and the 0.01 target proves the move was
            // reported in steps and did not jump straight to the end.
            m_FlexDC.NewValues += (sender, e) =>
            {
                bNewValues = true;
                double dPosition = Position(FlexDC.EParamAxis.X);
                if (dPosition > 0 && dPosition < 0.01)
                {
                    dMidway = dPosition;
                }
            };
            m_FlexDC.Connect();
            Assert.True(Wait.For(() => bNewValues, 5000));
            Axis(FlexDC.EParamAxis.X).SetPoint = 0.01;
            Assert.True(Wait.For(() => Axis(FlexDC.EParamAxis.X).IsAtSetPoint, 5000));
            Assert.False(double.IsNaN(dMidway));
            Assert.Equal(0.01, Position(FlexDC.EParamAxis.X), 9);

            Axis(FlexDC.EParamAxis.Z).SetPoint = -0.005;
            Assert.True(Wait.For(() => Axis(FlexDC.EParamAxis.Z).IsAtSetPoint, 5000));
            Assert.Equal(-0.005, Position(FlexDC.EParamAxis.Z), 9);

            string sError = null;
            ((IDeviceError)Axis(FlexDC.EParamAxis.Y)).DeviceErrorOccurred += (sender, e) => sError = e.Exception.Message;
            // At this speed the Y move hits the high soft limit: the axis raises a device error
            // and halts at 0.05 instead of the 0.15 set point.
            Settings.Speed = 0.2;
            Axis(FlexDC.EParamAxis.Y).SetPoint = 0.15;
            Assert.True(Wait.For(() => Axis(FlexDC.EParamAxis.Y).IsAtSetPoint, 5000));
            Assert.Equal("High soft limit exceeded.", sError);
            Assert.Equal(0.05, Position(FlexDC.EParamAxis.Y), 9);
        }

        [Fact]
        public void TriggeringIsWrittenOnXAndYMoves()
        {
            m_FlexDC.Connect();
            // Trigger properties are set before the move. The arrays are checked right after the
            // set point is assigned, so writing them is part of that assignment.
            m_FlexDC.TriggerMode = ETriggerMode.Regular;
            m_FlexDC.TriggerStart = 0;
            m_FlexDC.TriggerEnd = 0.001;
            m_FlexDC.TriggerStep = 0.0001;
            // Count is (0.001 - 0) / 0.0001 + 1 = 11, including both ends.
            Assert.Equal(11, m_FlexDC.TriggerCount);
            Axis(FlexDC.EParamAxis.X).SetPoint = 0.001;
            // The values scale positions by 2e7: the 0.0001 step becomes 2000 and the 0.001 end
            // becomes 20000.
            Assert.Equal(new[] { 0, 2000, 0, 20000, 1, 1, 0 }, Enumerable.Range(1, 7).Select(n => m_XY.GetArrayElement(AXIS_X, ARRAY_PG, (short)n)));
            // Element 93 of the PA array holds X's trigger mode: 1 here, 2 for Complex and 0 for
            // Off below.
            Assert.Equal(1, m_XY.GetArrayElement(AXIS_X, ARRAY_PA, 93));

            m_FlexDC.TriggerEnd = 0.02;
            m_FlexDC.TriggerStep = 0.005;
            Axis(FlexDC.EParamAxis.Y).SetPoint = 0.02;
            // Y's triggers are written as a position list: 0 to 0.02 in steps of 0.005 gives five
            // entries from 0 to 0.02 * 2e7 = 400000, in elements 900 to 904.
            Assert.Equal(new[] { 0, 100000, 200000, 300000, 400000 }, Enumerable.Range(900, 5).Select(n => m_XY.GetArrayElement(AXIS_Y, ARRAY_AR, (short)n)));
            // Elements 3 and 4 give the first and last index of that list.
            Assert.Equal(new[] { 2, 1, 900, 904 }, Enumerable.Range(1, 4).Select(n => m_XY.GetArrayElement(AXIS_Y, ARRAY_PG, (short)n)));
            Assert.Equal(1, m_XY.GetArrayElement(AXIS_X, ARRAY_PA, 94));

            m_FlexDC.TriggerMode = ETriggerMode.Complex;
            m_FlexDC.TriggerStart = 0.01;
            m_FlexDC.TriggerEnd = 0;
            Axis(FlexDC.EParamAxis.X).SetPoint = 0;
            // With start 0.01 above end 0, element 2 is -1 and the 0.01 start appears as 200000.
            Assert.Equal(new[] { -1, 200000, 0 }, Enumerable.Range(2, 3).Select(n => m_XY.GetArrayElement(AXIS_X, ARRAY_PG, (short)n)));
            Assert.Equal(2, m_XY.GetArrayElement(AXIS_X, ARRAY_PA, 93));

            m_FlexDC.TriggerMode = ETriggerMode.Off;
            Axis(FlexDC.EParamAxis.X).SetPoint = 0.001;
            Assert.Equal(0, m_XY.GetArrayElement(AXIS_X, ARRAY_PA, 93));

            m_FlexDC.TriggerMode = ETriggerMode.Regular;
            m_FlexDC.TriggerStep = 2e-8;
            // At the same 2e7 ratio, a 2e-8 step is 0.4 of a count, and assigning a set point is
            // refused with this message.
            Assert.Equal("TriggerStep is too small", Assert.Throws<ArgumentException>(() => Axis(FlexDC.EParamAxis.X).SetPoint = 0.002).Message);
        }

        [Fact]
        public void HomingHomesEveryAxisAndGoesIn()
        {
            m_FlexDC.Connect();
            Axis(FlexDC.EParamAxis.X).SetPoint = 0.05;
            Assert.True(Wait.For(() => Axis(FlexDC.EParamAxis.X).IsAtSetPoint, 5000));
            // Moving an axis after connecting clears the homing flag.
            Assert.False(m_FlexDC.IsHomingDone);
            Settings.Speed = 0.02;
            // DoHoming returns only once homing is marked done. The axes then keep travelling back
            // to 0, which the wait below allows for.
            m_FlexDC.DoHoming();
            Assert.True(m_FlexDC.IsHomingDone);
            Assert.Equal(0, m_XY.GetArrayElement(AXIS_X, 8, 1));
            Assert.True(Wait.For(() => Position(FlexDC.EParamAxis.Z) == 0 && Position(FlexDC.EParamAxis.X) == 0 && Position(FlexDC.EParamAxis.Y) == 0, 2000));
        }

        [Fact]
        public void HaltStopsTheMacrosAndTurnsTheMotorsOff()
        {
            Settings.Speed = 0.02;
            m_FlexDC.Connect();
            Axis(FlexDC.EParamAxis.X).SetPoint = 0.05;
            Assert.True(Wait.For(() => Position(FlexDC.EParamAxis.X) > 0, 2000));
            // Halt is called mid-move. It turns every motor off on both controllers, including the
            // Z controller's motor, which is addressed as AXIS_X.
            m_FlexDC.Halt();
            Assert.False(m_XY.IsMotorOn(AXIS_X));
            Assert.False(m_XY.IsMotorOn(AXIS_Y));
            Assert.False(m_Z.IsMotorOn(AXIS_X));
            Assert.Equal(0, m_XY.GetArrayElement(AXIS_X, 8, 1));
            // After the halt the axis reports being at its set point even though it stopped short
            // of 0.05, as the range check below confirms.
            Assert.True(Wait.For(() => Axis(FlexDC.EParamAxis.X).IsAtSetPoint, 2000));
            Assert.InRange(Position(FlexDC.EParamAxis.X), 0.0001, 0.04);
        }

        [Fact]
        public void OutputsFollowTheSettingsAndReadBack()
        {
            m_FlexDC.Connect();
            // While connected, each settings change is written to the controllers at once: the X-Y
            // outputs change as soon as LaserEnabled is set.
            Settings.ElectrometerGain = EElectrometerGain.x1000;
            Settings.LaserEnabled = true;
            Settings.PiezoEnabled = true;
            Assert.Equal(0x03, m_Z.Outputs & 0x23);
            Assert.Equal(0x03, m_XY.Outputs & 0x03);
            Settings.LaserEnabled = false;
            // Clearing LaserEnabled clears only 0x01 of the X-Y outputs, leaving 0x02 set.
            Assert.Equal(0x02, m_XY.Outputs & 0x03);

            m_FlexDC.Disconnect();
            // Settings go through a serialise round trip while disconnected. The values checked
            // afterwards match what was last written, so the reconnect reads back the outputs set
            // above.
            m_FlexDC.SerialisedSettings = m_FlexDC.SerialisedSettings;
            m_FlexDC.Connect();
            Assert.Equal(EElectrometerGain.x1000, Settings.ElectrometerGain);
            Assert.False(Settings.LaserEnabled);
            Assert.True(Settings.PiezoEnabled);
        }

        [Fact]
        public void UnitIdAndLicenceData()
        {
            m_FlexDC.Connect();
            Assert.Equal(0x02007F000016UL, m_FlexDC.GetUnitID());
            Assert.Empty(m_FlexDC.GetLicenseData());

            // A fixed 58-byte pattern gives a byte-exact round trip without depending on random
            // data.
            byte[] licence = Enumerable.Range(0, 58).Select(n => (byte)(n * 37 + 11)).ToArray();
            m_FlexDC.StoreLicenseData(licence);
            Assert.Equal(licence, m_FlexDC.GetLicenseData());
            // Storing the licence also sets a saved element on the Z controller, so it is expected
            // to be stored there and not only in volatile arrays.
            Assert.Equal(1, m_Z.GetSavedArrayElement(AXIS_Y, ARRAY_PA, 50));
        }
    }
}
