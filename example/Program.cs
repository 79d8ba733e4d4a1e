// The host's part, for trying the device plug-ins by hand: it starts the stand-in that a device
// needs on this machine, creates the device class, points its address settings at loopback
// addresses, and runs one command a line from standard input.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using JalviRel.DeviceInterface.Keyence;
using JalviRel.CommsLibrary;
using JalviRel.DeviceInterface.Zenvira;
using JalviRel.DeviceInterface.ZenviraXCD;
using JalviRel.ScanDevices;
using SCSERVEREXELib;

namespace JalviRel.Example
{
    /// <summary>
    /// Reads one command per line from standard input and runs it on the device chosen by the first
    /// program argument. Every piece of state lives in static fields shared by the input loop and
    /// the device's event handlers, which the device may raise from threads other than this one.
    /// </summary>
    class Program
    {
        #region Constants

        /// <summary>
        /// The longest wait for the first NewValues after Connect, in milliseconds.
        /// </summary>
        const int NEW_VALUES_TIMEOUT = 5000;

        /// <summary>
        /// The identities the FlexDC controllers hold in PA element 99, and the Z controller's
        /// input port with a Standard electrometer attached (detect bit 1).
        /// </summary>
        const int FLEXDC_ID_XY = 11111111;
        const int FLEXDC_ID_Z = 22222222;
        /// <summary>
        /// 0x0002 has bit 1 set and every other bit clear, which is the detect bit the summary
        /// names.
        /// </summary>
        const int FLEXDC_Z_INPUTS_STANDARD = 0x0002;

        /// <summary>
        /// The XCD's electrometer detect lines with a HighSpeed electrometer attached (the X line).
        /// </summary>
        const int XCD_DETECT_HIGH_SPEED = 0x01;

        #endregion

        #region Fields

        /// <summary>
        /// Set once in Main before any event is subscribed; every command and handler reads it
        /// through this field.
        /// </summary>
        static IDeviceController m_Device;
        /// <summary>
        /// Manual-reset, so once the NewValues handler sets it, it stays signalled until the
        /// connect command resets it.
        /// </summary>
        static ManualResetEvent m_NewValues = new ManualResetEvent(false);
        /// <summary>
        /// Non-null only for the "xcd" device; Main checks for null before disposing it at exit.
        /// </summary>
        static XcdController m_XcdController;

        #endregion

        static int Main(string[] args)
        {
            // The default culture covers threads created from now on, and the next line covers
            // this thread, which is already running; together they make parsing and printing use
            // '.' as the decimal separator whatever the machine's locale.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // With no argument the empty string falls to the default branch, which prints the
            // usage and exits with code 1.
            string sDevice = args.Length > 0 ? args[0] : "";
            switch (sDevice)
            {
                case "lk5000":
                    LK5000 laser = new LK5000();
                    ((LK5000Settings)laser.Settings).IPAddress = IPAddress.Parse("127.0.0.1");
                    m_Device = laser;
                    break;
                case "flexdc":
                    // The XY controller passes 0 where the Z controller passes its input-port
                    // value. The two loopback addresses registered here are the same two written
                    // into the device settings below.
                    SimulatedController.Register(IPAddress.Parse("127.0.0.11"), FLEXDC_ID_XY, 0);
                    SimulatedController.Register(IPAddress.Parse("127.0.0.12"), FLEXDC_ID_Z, FLEXDC_Z_INPUTS_STANDARD);
                    FlexDC flexDC = new FlexDC();
                    ((FlexDCSettings)flexDC.Settings).IPAddressXY = IPAddress.Parse("127.0.0.11");
                    ((FlexDCSettings)flexDC.Settings).IPAddressZ = IPAddress.Parse("127.0.0.12");
                    m_Device = flexDC;
                    break;
                case "xcd":
                    // SearchAddress is set through the type rather than an instance, so it holds
                    // for every later use of CommsEthernet in this process.
                    m_XcdController = new XcdController(XCD_DETECT_HIGH_SPEED);
                    CommsEthernet.SearchAddress = IPAddress.Loopback.ToString();
                    XCD xcd = new XCD();
                    ((XcdSettings)xcd.Settings).IPAddress = IPAddress.Loopback;
                    m_Device = xcd;
                    break;
                default:
                    Console.WriteLine("Usage: dotnet run --project example -- <lk5000|flexdc|xcd>");
                    return 1;
            }

            // Subscribed before any command runs, so a NewValues raised right after Connect cannot
            // be missed; the handler only signals the event that the connect command waits on.
            m_Device.NewValues += (sender, e) => m_NewValues.Set();
            m_Device.SetPointReached += Device_SetPointReached;
            if (m_Device is IDeviceError)
            {
                ((IDeviceError)m_Device).DeviceErrorOccurred += Device_DeviceErrorOccurred;
            }
            // OfType keeps only parameters that also implement IDeviceError, so the cast below
            // always succeeds. The shared handler tells device errors and parameter errors apart
            // by their sender.
            foreach (Parameter parameter in m_Device.Parameters.OfType<IDeviceError>())
            {
                ((IDeviceError)parameter).DeviceErrorOccurred += Device_DeviceErrorOccurred;
            }
            if (m_Device is IDataStorage)
            {
                ((IDataStorage)m_Device).DataStorageFinished += (sender, e) => Console.WriteLine("Data storage finished.");
            }
            Console.WriteLine("{0}: {1}", m_Device.Name, m_Device.Description);

            string sLine;
            // ReadLine returns null at the end of input, such as the end of a piped file, which
            // ends the loop the same way "quit" does.
            while ((sLine = Console.ReadLine()) != null)
            {
                // RemoveEmptyEntries makes "move  X 5" with doubled spaces still give three words.
                // A blank line gives zero words and is skipped.
                string[] asWords = sLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (asWords.Length == 0)
                {
                    continue;
                }
                if (asWords[0] == "quit")
                {
                    break;
                }
                // Missing arguments (IndexOutOfRangeException), bad numbers (FormatException) and
                // device failures are all printed here, and the loop goes on to the next line.
                try
                {
                    RunCommand(asWords);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(GetMessage(ex));
                }
            }
            if (m_Device.IsConnected)
            {
                m_Device.Disconnect();
            }
            if (m_XcdController != null)
            {
                m_XcdController.Dispose();
            }
            return 0;
        }

        #region Commands

        /// <summary>
        /// Arguments are read straight from asWords[1] onward, so a line with too few words throws,
        /// and the loop in Main prints the exception.
        /// </summary>
        static void RunCommand(string[] asWords)
        {
            switch (asWords[0])
            {
                case "connect":
                    // Resetting before Connect stops a signal left from an earlier connection from
                    // ending the wait at once. The result of WaitOne is ignored, so after 5000 ms
                    // without new values the command still reports IsConnected.
                    m_NewValues.Reset();
                    m_Device.Connect();
                    m_NewValues.WaitOne(NEW_VALUES_TIMEOUT);
                    Console.WriteLine("Connected: {0}", m_Device.IsConnected);
                    break;
                case "disconnect":
                    m_Device.Disconnect();
                    Console.WriteLine("Connected: {0}", m_Device.IsConnected);
                    break;
                case "set":
                    SetSetting(asWords[1], asWords[2]);
                    break;
                case "settings":
                    // Lists the same TypeDescriptor view that SetSetting writes through, then
                    // prints the serialised form that save and load use.
                    foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(m_Device.Settings))
                    {
                        Console.WriteLine("{0} = {1}", property.Name, property.GetValue(m_Device.Settings));
                    }
                    Console.WriteLine(m_Device.SerialisedSettings);
                    break;
                case "save":
                    File.WriteAllText(asWords[1], m_Device.SerialisedSettings);
                    Console.WriteLine("Settings saved.");
                    break;
                case "load":
                    m_Device.SerialisedSettings = File.ReadAllText(asWords[1]);
                    Console.WriteLine("Settings loaded.");
                    break;
                case "move":
                    Move(asWords[1], ToDouble(asWords[2]));
                    break;
                case "values":
                    foreach (Parameter parameter in m_Device.Parameters)
                    {
                        PrintValues(parameter);
                    }
                    break;
                case "home":
                    // Offered throws NotSupportedException naming the command word when the device
                    // lacks the interface, so the call never runs on an unsupported device.
                    Offered<IPositioner>(asWords[0]).DoHoming();
                    Console.WriteLine("Homing done.");
                    break;
                case "homed":
                    Console.WriteLine("Homing done: {0}", Offered<IPositioner>(asWords[0]).IsHomingDone);
                    break;
                case "halt":
                    Offered<IPositioner>(asWords[0]).Halt();
                    Console.WriteLine("Halted.");
                    break;
                case "trigger":
                    ITriggerSource triggerSource = Offered<ITriggerSource>(asWords[0]);
                    // Enum.Parse without ignoreCase needs the exact member name or a numeric
                    // string.
                    triggerSource.TriggerMode = (ETriggerMode)Enum.Parse(typeof(ETriggerMode), asWords[1]);
                    triggerSource.TriggerStart = ToDouble(asWords[2]);
                    triggerSource.TriggerEnd = ToDouble(asWords[3]);
                    triggerSource.TriggerStep = ToDouble(asWords[4]);
                    Console.WriteLine("Trigger count: {0}", triggerSource.TriggerCount);
                    break;
                case "unitid":
                    UInt64 unitId = Offered<ILicenseData>(asWords[0]).GetUnitID();
                    // The same value is printed twice, first in decimal and then in hex: 255
                    // prints as "255 (0xFF)".
                    Console.WriteLine("Unit ID: {0} (0x{0:X})", unitId);
                    break;
                case "licence":
                    byte[] licence = Offered<ILicenseData>(asWords[0]).GetLicenseData();
                    // BitConverter gives "0A-1B", and removing the dashes leaves "0A1B", the form
                    // that FromHex reads back for the store command.
                    Console.WriteLine("Licence data ({0} bytes): {1}", licence.Length, BitConverter.ToString(licence).Replace("-", ""));
                    break;
                case "store":
                    Offered<ILicenseData>(asWords[0]).StoreLicenseData(FromHex(asWords[1]));
                    Console.WriteLine("Licence data stored.");
                    break;
                case "search":
                    foreach (KeyValuePair<string, string> found in Offered<IDeviceSearch>(asWords[0]).Search())
                    {
                        Console.WriteLine("Found {0}: {1}", found.Key, found.Value);
                    }
                    break;
                case "address":
                    Offered<IDeviceSearch>(asWords[0]).SetAddress(asWords[1]);
                    Console.WriteLine("Address set.");
                    break;
                case "tune":
                    XCD.EParamAxis eAxis = (XCD.EParamAxis)Enum.Parse(typeof(XCD.EParamAxis), asWords[1]);
                    double[] tuning = Offered<XCD>(asWords[0]).RunTuningTest(eAxis, ToDouble(asWords[2]), ToDouble(asWords[3]),
                        ToDouble(asWords[4]), int.Parse(asWords[5]), int.Parse(asWords[6]));
                    Console.WriteLine("Tuning: {0}", string.Join(" ", tuning));
                    break;
                case "tuningmode":
                    XCD xcd = Offered<XCD>(asWords[0]);
                    xcd.TuningMode = bool.Parse(asWords[1]);
                    Console.WriteLine("Tuning mode: {0}", xcd.TuningMode);
                    break;
                case "storage":
                    RunStorageCommand(Offered<IDataStorage>(asWords[0]), asWords);
                    break;
                case "profile":
                    int[] profile = Offered<ILaser>(asWords[0]).GetLightProfile();
                    // IndexOf finds the first point holding the maximum, so on a tie the lowest
                    // index is reported. An empty profile makes Max throw
                    // InvalidOperationException.
                    int nPeak = Array.IndexOf(profile, profile.Max());
                    Console.WriteLine("Profile: {0} points, peak {1} at point {2}", profile.Length, profile[nPeak], nPeak);
                    break;
                case "target":
                    // Called only to check that the device is LK5000. TargetDistance is a static
                    // member of LKIF2, and its setter first stores any results that fell due at
                    // the old distance.
                    Offered<LK5000>(asWords[0]);
                    LKIF2.TargetDistance = ToDouble(asWords[1]);
                    Console.WriteLine("Target at {0} um.", LKIF2.TargetDistance);
                    break;
                default:
                    Console.WriteLine("Unknown command '{0}'.", asWords[0]);
                    break;
            }
        }

        static void RunStorageCommand(IDataStorage storage, string[] asWords)
        {
            switch (asWords[1])
            {
                case "start":
                    ETriggerMode eMode = (ETriggerMode)Enum.Parse(typeof(ETriggerMode), asWords[2]);
                    storage.DataStorageStart(eMode, ToDouble(asWords[3]), int.Parse(asWords[4]));
                    // Prints the negation of DataStorageStopped, so "True" means storing is under
                    // way.
                    Console.WriteLine("Data storage started: {0}", !storage.DataStorageStopped);
                    break;
                case "stop":
                    storage.DataStorageStop();
                    Console.WriteLine("Data storage stop sent.");
                    break;
                case "clear":
                    storage.DataStorageClear();
                    Console.WriteLine("Data storage cleared.");
                    break;
                case "data":
                    float[] data = storage.DataStorageGetData();
                    Console.WriteLine("{0} results: {1}", data.Length, string.Join(" ", data));
                    break;
                default:
                    Console.WriteLine("Unknown storage command '{0}'.", asWords[1]);
                    break;
            }
        }

        /// <summary>
        /// Sets a property of the settings from text through its TypeConverter, as a property grid
        /// does.
        /// </summary>
        static void SetSetting(string sName, string sValue)
        {
            // Property lookup by name is case-sensitive. Text is converted with the invariant
            // culture, and a failed conversion throws to the loop in Main.
            object settings = m_Device.Settings;
            PropertyDescriptor property = TypeDescriptor.GetProperties(settings)[sName];
            if (property == null || property.IsReadOnly)
            {
                Console.WriteLine("No setting '{0}'.", sName);
                return;
            }
            property.SetValue(settings, property.Converter.ConvertFromInvariantString(sValue));
            // Reads the value back after setting it, so the output shows what the setter actually
            // kept.
            Console.WriteLine("{0} = {1}", sName, property.GetValue(settings));
        }

        /// <summary>
        /// Sets the set point and returns; SetPointReached prints when it is raised.
        /// </summary>
        static void Move(string sName, double dSetPoint)
        {
            // Matches the whole quantity, or a quantity that begins with the name plus a space:
            // "X" matches "X" and "X position" but not "XY". The first match in list order wins.
            Parameter parameter = m_Device.Parameters.FirstOrDefault(p => p.Quantity == sName || p.Quantity.StartsWith(sName + " "));
            if (parameter == null)
            {
                Console.WriteLine("No parameter '{0}'.", sName);
                return;
            }
            // Returns without waiting for the move; Device_SetPointReached prints the values once
            // the device raises the event.
            parameter.SetPoint = dSetPoint;
            Console.WriteLine("Set point {0} = {1}", parameter.Quantity, parameter.SetPoint);
        }

        #endregion

        #region Helper Methods

        static T Offered<T>(string sCommand) where T : class
        {
            // The as cast gives null when the device does not implement T, and that null becomes
            // the exception below.
            T device = m_Device as T;
            if (device == null)
            {
                throw new NotSupportedException(string.Format("The device does not offer '{0}'.", sCommand));
            }
            return device;
        }

        static void PrintValues(Parameter parameter)
        {
            // Locks the parameter object while reading its set point and values, so the values
            // command and the SetPointReached handler do not interleave their reads of the same
            // parameter.
            lock (parameter)
            {
                Console.WriteLine("{0} ({1}): set point {2}, {3}", parameter.Quantity, parameter.Units, parameter.SetPoint,
                    string.Join(", ", parameter.Values.Select(v => v.Key + " " + v.Value)));
            }
        }

        static void Device_SetPointReached(object sender, EventArgs e)
        {
            Console.WriteLine("Set point reached.");
            foreach (Parameter parameter in m_Device.Parameters)
            {
                PrintValues(parameter);
            }
        }

        static void Device_DeviceErrorOccurred(object sender, DeviceErrorEventArgs e)
        {
            // Errors raised by a parameter are labelled with its quantity; every other sender is
            // labelled with the device name.
            string sSource = sender is Parameter ? ((Parameter)sender).Quantity : m_Device.Name;
            Console.WriteLine("Device error from {0}: {1}", sSource, GetMessage(e.Exception));
        }

        static string GetMessage(Exception ex)
        {
            // Strips one TargetInvocationException wrapper, then appends each inner message in
            // parentheses: "A" wrapping "B" wrapping "C" gives "A (B) (C)".
            if (ex is TargetInvocationException && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            string sMessage = ex.Message;
            for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
            {
                sMessage += " (" + inner.Message + ")";
            }
            return sMessage;
        }

        static double ToDouble(string sValue)
        {
            return double.Parse(sValue, CultureInfo.InvariantCulture);
        }

        static byte[] FromHex(string sHex)
        {
            // Length / 2 truncates, so an odd trailing digit is dropped: "ABC" gives the single
            // byte 0xAB. A non-hex pair throws FormatException.
            byte[] data = new byte[sHex.Length / 2];
            for (int n = 0; n < data.Length; n++)
            {
                data[n] = byte.Parse(sHex.Substring(2 * n, 2), NumberStyles.HexNumber);
            }
            return data;
        }

        #endregion
    }
}
