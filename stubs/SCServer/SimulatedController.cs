// Stand-in for a FlexDC motion controller with axes 'X' and 'Y', reached over Ethernet through
// the SCServer COM server. The example and the tests register one per loopback address, with
// its identity and input port; it outlives any one server object, as a device does. It keeps
// the arrays, the output port and the downloaded program, and runs the program's routines
// itself: each drives an axis over time at the speed set.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;

namespace SCSERVEREXELib
{
    public class SimulatedController
    {
        #region Constants

        public const short AXIS_X = 88;
        public const short AXIS_Y = 89;
        public const short AXIS_BOTH = 66;

        private const short ARRAY_PA = 5;
        private const short ARRAY_QF = 8;
        private const short QF_RUNNING = 1;
        private const short PA_CONTROLLER_ID = 99;
        private const short PA_HOME_DONE_X = 90;

        /// <summary>
        /// Travel is ±0.05 m at 20,000,000 counts per metre.
        /// </summary>
        public const int TRAVEL = 1000000;

        private const int NO_VALID_MACRO = 25;
        private const int CAN_NOT_FIND_LABEL = 26;

        private const int EOM_STILL_ACTIVE = 0;
        private const int EOM_NORMAL = 1;
        private const int EOM_HIGH_SOFT_LIMIT = 4;
        private const int EOM_LOW_SOFT_LIMIT = 5;
        private const int EOM_USER_COMMAND = 7;
        private const int EOM_USER_MOTOR_OFF = 8;

        #endregion

        #region Inner Classes

        /// <summary>
        /// One axis: a move runs from where the axis is to its end at a constant speed.
        /// </summary>
        private class Axis
        {
            public int Speed;
            public int Target;
            public bool MotorOn;
            public int EndOfMotion = EOM_NORMAL;

            private double m_dStart;
            private double m_dEnd;
            private double m_dVelocity;
            private int m_nEndReason;
            private bool m_bMoving;
            private Stopwatch m_Clock = new Stopwatch();

            /// <summary>
            /// A move past the travel ends at the limit with the soft limit reason.
            /// </summary>
            public void MoveTo(int nTarget)
            {
                m_dStart = Position;
                m_dEnd = Math.Max(-TRAVEL, Math.Min(TRAVEL, nTarget));
                m_nEndReason = nTarget > TRAVEL ? EOM_HIGH_SOFT_LIMIT : nTarget < -TRAVEL ? EOM_LOW_SOFT_LIMIT : EOM_NORMAL;
                m_dVelocity = Math.Sign(m_dEnd - m_dStart) * Math.Abs(Speed);
                MotorOn = true;
                m_bMoving = m_dVelocity != 0;
                EndOfMotion = m_bMoving ? EOM_STILL_ACTIVE : m_nEndReason;
                m_Clock.Restart();
            }

            public void Stop(int nReason)
            {
                if (Moving)
                {
                    m_dStart = Position;
                    m_bMoving = false;
                    EndOfMotion = nReason;
                }
            }

            public bool Moving
            {
                get
                {
                    if (m_bMoving && m_Clock.Elapsed.TotalSeconds * Math.Abs(m_dVelocity) >= Math.Abs(m_dEnd - m_dStart))
                    {
                        m_bMoving = false;
                        m_dStart = m_dEnd;
                        EndOfMotion = m_nEndReason;
                    }
                    return m_bMoving;
                }
            }

            public double Position
            {
                get { return Moving ? m_dStart + m_dVelocity * m_Clock.Elapsed.TotalSeconds : m_dStart; }
            }

            public int Velocity
            {
                get { return Moving ? (int)m_dVelocity : 0; }
            }

            /// <summary>
            /// The axis lags 1 ms of its travel behind the profile while it moves.
            /// </summary>
            public int PositionError
            {
                get { return Moving ? (int)(m_dVelocity * 1e-3) : 0; }
            }
        }

        #endregion

        #region Fields

        private static object m_RegistryLock = new object();
        private static Dictionary<int, SimulatedController> m_Controllers = new Dictionary<int, SimulatedController>();

        private object m_Lock = new object();
        private int m_nAddress;
        private Dictionary<string, int> m_Arrays = new Dictionary<string, int>();
        private Dictionary<string, int> m_Flash = new Dictionary<string, int>();
        private int m_nInputs;
        private int m_nOutputs;
        private string m_sProgram;
        private int m_nDownloadCount;
        private Axis[] m_aAxes = { new Axis(), new Axis() };
        private int[] m_aRunTimeError = new int[2];
        private int[] m_aProgramPointer = new int[2];
        private string[] m_asRoutine = new string[2];
        private Axis[] m_aRoutineAxis = new Axis[2];

        #endregion

        #region Registry

        /// <summary>
        /// Puts a new controller at the address: identity goes to PA element 99 on macro 'X', and
        /// inputs is what its input port reads.
        /// </summary>
        public static SimulatedController Register(IPAddress address, int identity, int inputs)
        {
            byte[] bytes = address.GetAddressBytes();
            SimulatedController controller = new SimulatedController();
            controller.m_nAddress = (bytes[3] << 24) + (bytes[2] << 16) + (bytes[1] << 8) + bytes[0];
            controller.m_nInputs = inputs;
            controller.SetArrayElement(AXIS_X, ARRAY_PA, PA_CONTROLLER_ID, identity);
            lock (m_RegistryLock)
            {
                m_Controllers[controller.m_nAddress] = controller;
            }
            return controller;
        }

        /// <summary>
        /// The controller at the packed address, or null.
        /// </summary>
        internal static SimulatedController Find(int nAddress)
        {
            lock (m_RegistryLock)
            {
                SimulatedController controller;
                m_Controllers.TryGetValue(nAddress, out controller);
                return controller;
            }
        }

        #endregion

        #region Properties

        internal int Address
        {
            get { return m_nAddress; }
        }

        /// <summary>
        /// Derived from the address: 02-00 then its four octets.
        /// </summary>
        internal string MacAddress
        {
            get { return "02-00-" + BitConverter.ToString(BitConverter.GetBytes(m_nAddress)); }
        }

        public string Program
        {
            get { lock (m_Lock) { return m_sProgram; } }
        }

        public int DownloadCount
        {
            get { lock (m_Lock) { return m_nDownloadCount; } }
        }

        public int Inputs
        {
            get { return m_nInputs; }
        }

        public int Outputs
        {
            get { lock (m_Lock) { return m_nOutputs; } }
            set { lock (m_Lock) { m_nOutputs = value; } }
        }

        #endregion

        #region Program

        internal void Download(string sProgram)
        {
            lock (m_Lock)
            {
                Halt(AXIS_BOTH);
                m_sProgram = sProgram;
                m_nDownloadCount++;
                m_aRunTimeError = new int[2];
            }
        }

        internal void SaveFlash()
        {
            lock (m_Lock)
            {
                m_Flash = new Dictionary<string, int>(m_Arrays);
            }
        }

        /// <summary>
        /// Runs the routine at the label on the macro: #MOVE_n drives axis n to its absolute
        /// position, #HOME_n to its home at the reverse end of travel, #GO_IN_n back to 0, where
        /// n is X or Y, or Z for axis 'X' of the Z controller. A label the program lacks sets the
        /// macro's run-time error instead.
        /// </summary>
        internal void Execute(short sMacro, string sLabel)
        {
            lock (m_Lock)
            {
                int nMacro = MacroIndex(sMacro);
                int nLine = m_sProgram == null ? -1 : Array.IndexOf(m_sProgram.Replace("\r", "").Split('\n'), sLabel);
                m_aRunTimeError[nMacro] = m_sProgram == null ? NO_VALID_MACRO : nLine < 0 ? CAN_NOT_FIND_LABEL : 0;
                if (nLine < 0)
                {
                    return;
                }
                m_aProgramPointer[nMacro] = nLine;

                char cAxis = sLabel[sLabel.Length - 1];
                Axis axis = m_aAxes[cAxis == 'Y' ? 1 : 0];
                if (sLabel.StartsWith("#MOVE_"))
                {
                    axis.MoveTo(axis.Target);
                }
                else if (sLabel.StartsWith("#HOME_"))
                {
                    SetArrayElement(AXIS_X, ARRAY_PA, (short)(PA_HOME_DONE_X + "XYZ".IndexOf(cAxis)), 0);
                    axis.MoveTo(-TRAVEL);
                }
                else if (sLabel.StartsWith("#GO_IN_"))
                {
                    axis.MoveTo(0);
                }
                else
                {
                    return;
                }
                m_asRoutine[nMacro] = sLabel;
                m_aRoutineAxis[nMacro] = axis;
            }
        }

        /// <summary>
        /// Stops the routines of the macro ('B' for both) and the motion they drive.
        /// </summary>
        internal void Halt(short sMacro)
        {
            lock (m_Lock)
            {
                for (int nMacro = 0; nMacro < 2; nMacro++)
                {
                    if (sMacro == AXIS_BOTH || MacroIndex(sMacro) == nMacro)
                    {
                        if (m_aRoutineAxis[nMacro] != null)
                        {
                            m_aRoutineAxis[nMacro].Stop(EOM_USER_COMMAND);
                        }
                        m_asRoutine[nMacro] = null;
                        m_aRoutineAxis[nMacro] = null;
                    }
                }
            }
        }

        internal int GetRunTimeError(short sMacro)
        {
            lock (m_Lock)
            {
                return m_aRunTimeError[MacroIndex(sMacro)];
            }
        }

        internal int GetProgramPointer(short sMacro)
        {
            lock (m_Lock)
            {
                return m_aProgramPointer[MacroIndex(sMacro)];
            }
        }

        /// <summary>
        /// QF element 1 has bit 0x01 set while a routine runs on macro 'X' and 0x02 for 'Y'.
        /// </summary>
        public int GetArrayElement(short sAxis, short sArrayType, short sIndex)
        {
            lock (m_Lock)
            {
                if (sArrayType == ARRAY_QF && sIndex == QF_RUNNING)
                {
                    UpdateRoutines();
                    return (m_asRoutine[0] != null ? 0x01 : 0) | (m_asRoutine[1] != null ? 0x02 : 0);
                }
                int nValue;
                m_Arrays.TryGetValue(ArrayKey(sAxis, sArrayType, sIndex), out nValue);
                return nValue;
            }
        }

        internal void SetArrayElement(short sAxis, short sArrayType, short sIndex, int nValue)
        {
            lock (m_Lock)
            {
                m_Arrays[ArrayKey(sAxis, sArrayType, sIndex)] = nValue;
            }
        }

        /// <summary>
        /// What the last SaveFlashParameters saved of the arrays.
        /// </summary>
        public int GetSavedArrayElement(short sAxis, short sArrayType, short sIndex)
        {
            lock (m_Lock)
            {
                int nValue;
                m_Flash.TryGetValue(ArrayKey(sAxis, sArrayType, sIndex), out nValue);
                return nValue;
            }
        }

        #endregion

        #region Motion

        internal void SetSpeed(short sAxis, int nSpeed)
        {
            lock (m_Lock)
            {
                GetAxis(sAxis).Speed = nSpeed;
            }
        }

        internal void SetTarget(short sAxis, int nTarget)
        {
            lock (m_Lock)
            {
                GetAxis(sAxis).Target = nTarget;
            }
        }

        internal void SetMotorOn(short sAxis, bool bOn)
        {
            lock (m_Lock)
            {
                foreach (Axis axis in GetAxes(sAxis))
                {
                    if (!bOn)
                    {
                        axis.Stop(EOM_USER_MOTOR_OFF);
                    }
                    axis.MotorOn = bOn;
                }
            }
        }

        internal void Stop(short sAxis)
        {
            lock (m_Lock)
            {
                foreach (Axis axis in GetAxes(sAxis))
                {
                    axis.Stop(EOM_USER_COMMAND);
                }
            }
        }

        internal int GetPosition(short sAxis)
        {
            lock (m_Lock)
            {
                return (int)Math.Round(GetAxis(sAxis).Position);
            }
        }

        internal int GetVelocity(short sAxis)
        {
            lock (m_Lock)
            {
                return GetAxis(sAxis).Velocity;
            }
        }

        internal int GetPositionError(short sAxis)
        {
            lock (m_Lock)
            {
                return GetAxis(sAxis).PositionError;
            }
        }

        /// <summary>
        /// Bit 0 is set while the motor moves.
        /// </summary>
        internal int GetMotionStatus(short sAxis)
        {
            lock (m_Lock)
            {
                return GetAxis(sAxis).Moving ? 0x01 : 0;
            }
        }

        internal int GetEndMotionReason(short sAxis)
        {
            lock (m_Lock)
            {
                Axis axis = GetAxis(sAxis);
                return axis.Moving ? EOM_STILL_ACTIVE : axis.EndOfMotion;
            }
        }

        public bool IsMotorOn(short sAxis)
        {
            lock (m_Lock)
            {
                return GetAxis(sAxis).MotorOn;
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Ends the routines whose motion has stopped; a home that arrived sets its home-done
        /// flag, PA element 90, 91 or 92 on macro 'X'.
        /// </summary>
        private void UpdateRoutines()
        {
            for (int nMacro = 0; nMacro < 2; nMacro++)
            {
                string sRoutine = m_asRoutine[nMacro];
                Axis axis = m_aRoutineAxis[nMacro];
                if (sRoutine != null && !axis.Moving)
                {
                    if (sRoutine.StartsWith("#HOME_") && axis.EndOfMotion == EOM_NORMAL)
                    {
                        SetArrayElement(AXIS_X, ARRAY_PA, (short)(PA_HOME_DONE_X + "XYZ".IndexOf(sRoutine[sRoutine.Length - 1])), 1);
                    }
                    m_asRoutine[nMacro] = null;
                    m_aRoutineAxis[nMacro] = null;
                }
            }
        }

        private static int MacroIndex(short sMacro)
        {
            return sMacro == AXIS_Y ? 1 : 0;
        }

        private Axis GetAxis(short sAxis)
        {
            return m_aAxes[MacroIndex(sAxis)];
        }

        private Axis[] GetAxes(short sAxis)
        {
            return sAxis == AXIS_BOTH ? m_aAxes : new[] { GetAxis(sAxis) };
        }

        private static string ArrayKey(short sAxis, short sArrayType, short sIndex)
        {
            return sAxis + "/" + sArrayType + "/" + sIndex;
        }

        #endregion
    }
}
