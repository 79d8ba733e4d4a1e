// Stand-in for the SCServer COM server object (003 holds the real interop class). It keeps the
// links that the client opens, by device id, to the simulated controllers registered in
// SimulatedController, and hands each call to the controller behind the id. A failing call
// throws COMException, as a failing HRESULT does, and sets LastError.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace SCSERVEREXELib
{
    public class SCServerExeInterfaceClass : SCServerExeInterface
    {
        #region Constants

        /// <summary>
        /// Error codes of the server, as the controller numbers them.
        /// </summary>
        private const int SYNTAX_ERROR = 2;
        private const int NEEDS_COMMUNICATION = 52;

        #endregion

        #region Fields

        private Dictionary<short, SimulatedController> m_Devices = new Dictionary<short, SimulatedController>();
        private int m_nLastError;

        #endregion

        #region Devices

        public int LastError
        {
            get { return m_nLastError; }
        }

        /// <summary>
        /// The address is packed into lSerialBaud with its first octet in the low byte.
        /// </summary>
        public void OpenDeviceEx(short sDevID, short sControllerType, short sCOMMType, short sAddrRx, short sAddrTx, short sChannelNumber, int lSerialBaud, short sSerialPort, short sDebugMode, int lSper)
        {
            SimulatedController controller = SimulatedController.Find(lSerialBaud);
            if (controller == null)
            {
                Raise(NEEDS_COMMUNICATION, string.Format("No controller answers at address 0x{0:X8}", lSerialBaud));
            }
            m_Devices[sDevID] = controller;
        }

        /// <summary>
        /// Returns the id already open for the address, else -1.
        /// </summary>
        public short get_IsConnectedEx(short sControllerType, short sCOMMType, short sAddrRx, short sAddrTx, short sChannelNumber, int lSerialBaud, short sSerialPort, int lSper)
        {
            foreach (KeyValuePair<short, SimulatedController> device in m_Devices)
            {
                if (device.Value.Address == lSerialBaud)
                {
                    return device.Key;
                }
            }
            return -1;
        }

        /// <summary>
        /// Closing an id that is not open does nothing.
        /// </summary>
        public void CloseDevice(short sDevID)
        {
            m_Devices.Remove(sDevID);
        }

        /// <summary>
        /// pHandle counts through the open ids and is -1 once they are all listed.
        /// </summary>
        public void GetFirstConnectedDeviceId(ref int pHandle, out int pVal)
        {
            pHandle = -1;
            GetNextConnectedDeviceId(ref pHandle, out pVal);
        }

        public void GetNextConnectedDeviceId(ref int pHandle, out int pVal)
        {
            short[] ids = m_Devices.Keys.ToArray();
            pHandle++;
            if (pHandle < ids.Length)
            {
                pVal = ids[pHandle];
            }
            else
            {
                pHandle = -1;
                pVal = -1;
            }
        }

        #endregion

        #region Program

        public void ProgramDownloadDat(short sDevID, string bstrFileName)
        {
            Device(sDevID).Download(File.ReadAllText(bstrFileName));
        }

        /// <summary>
        /// "XQV\r" lists the program; "XVR,5\r" reports the MAC address from offset 11.
        /// </summary>
        public string SendStringToController(short sDevID, string stOutString)
        {
            SimulatedController controller = Device(sDevID);
            switch (stOutString)
            {
                case "XQV\r":
                    return controller.Program ?? "";
                case "XVR,5\r":
                    return "XVR,5 MAC: " + controller.MacAddress;
                default:
                    Raise(SYNTAX_ERROR, string.Format("Command not understood: '{0}'", stOutString.Trim()));
                    return null;
            }
        }

        public void SaveFlashParameters(short sDevID, short sAxis)
        {
            Device(sDevID).SaveFlash();
        }

        public void ProgramExecute(short sDevID, short sAxis, string bstrLabel)
        {
            Device(sDevID).Execute(sAxis, bstrLabel);
        }

        public void ProgramClearNumberStack(short sDevID, short sAxis)
        {
            Device(sDevID);
        }

        public void ProgramHalt(short sDevID, short sAxis)
        {
            Device(sDevID).Halt(sAxis);
        }

        public void ProgramKill(short sDevID, short sAxis)
        {
            Device(sDevID).Halt(sAxis);
        }

        public int get_ProgramRTE(short sDevID, short sAxis)
        {
            return Device(sDevID).GetRunTimeError(sAxis);
        }

        public int get_ProgramPointer(short sDevID, short sAxis)
        {
            return Device(sDevID).GetProgramPointer(sAxis);
        }

        public int get_ArrayElement(short sDevID, short sAxis, short sArrayType, short sIndex)
        {
            return Device(sDevID).GetArrayElement(sAxis, sArrayType, sIndex);
        }

        public void set_ArrayElement(short sDevID, short sAxis, short sArrayType, short sIndex, int pVal)
        {
            Device(sDevID).SetArrayElement(sAxis, sArrayType, sIndex, pVal);
        }

        #endregion

        #region Motion

        public void set_Speed(short sDevID, short sAxis, int pVal)
        {
            Device(sDevID).SetSpeed(sAxis, pVal);
        }

        public void set_AbsolutePosition(short sDevID, short sAxis, int pVal)
        {
            Device(sDevID).SetTarget(sAxis, pVal);
        }

        public void set_MotorOn(short sDevID, short sAxis, int pVal)
        {
            Device(sDevID).SetMotorOn(sAxis, pVal != 0);
        }

        public void Stop(short sDevID, short sAxis)
        {
            Device(sDevID).Stop(sAxis);
        }

        public int get_Position(short sDevID, short sAxis)
        {
            return Device(sDevID).GetPosition(sAxis);
        }

        public int get_Velocity(short sDevID, short sAxis)
        {
            return Device(sDevID).GetVelocity(sAxis);
        }

        public int get_PositionError(short sDevID, short sAxis)
        {
            return Device(sDevID).GetPositionError(sAxis);
        }

        public int get_MotionStatus(short sDevID, short sAxis)
        {
            return Device(sDevID).GetMotionStatus(sAxis);
        }

        public int get_EndMotionReason(short sDevID, short sAxis)
        {
            return Device(sDevID).GetEndMotionReason(sAxis);
        }

        /// <summary>
        /// The simulated motors never fault.
        /// </summary>
        public int get_MotorFault(short sDevID, short sAxis)
        {
            Device(sDevID);
            return 0;
        }

        #endregion

        #region Ports

        public int get_InputsPort(short sDevID, short sAxis)
        {
            return Device(sDevID).Inputs;
        }

        public int get_OutputsPort(short sDevID, short sAxis)
        {
            return Device(sDevID).Outputs;
        }

        public void set_OutputsPort(short sDevID, short sAxis, int pVal)
        {
            Device(sDevID).Outputs = pVal;
        }

        #endregion

        #region Helper Methods

        private SimulatedController Device(short sDevID)
        {
            SimulatedController controller;
            if (!m_Devices.TryGetValue(sDevID, out controller))
            {
                Raise(NEEDS_COMMUNICATION, string.Format("Device {0} is not open", sDevID));
            }
            return controller;
        }

        private void Raise(int nError, string sMessage)
        {
            m_nLastError = nError;
            throw new COMException(sMessage);
        }

        #endregion
    }
}
