// Stand-in for the XCD motion controller: its CPU and the axes X, Y and Z, answering on
// 127.0.0.1:5957 in the controller's binary framing, and answering the discovery datagram on
// 127.0.0.1:5958 with its model. The axis scripts cannot be had, so the stand-in runs their
// routines itself: a routine number written to UserVariable19 runs with UserVariable00 to 04 as
// its arguments, and the axes move over time at their Velocity.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class XcdController : IDisposable
{
    #region Constants

    public const int PORT = 5957;
    public const int DISCOVERY_PORT = 5958;
    public const string MODEL = "XCD";

    /// <summary>
    /// The CPU's serial number, reported by GetVersion.
    /// </summary>
    public const uint SERIAL_NUMBER = 20261213;

    /// <summary>
    /// Travel of each axis in counts, and the position the Home routine reports as the homed
    /// initial position.
    /// </summary>
    public const int TRAVEL = 100;
    public const int HOMED_INITIAL_POSITION = 10;

    public const int CPU = 0x80;

    private const byte ASSIGN_FLOAT = 3;
    private const byte RESTORE_PARAMETERS = 14;
    private const byte DISABLE = 18;
    private const byte GET_VERSION = 19;
    private const byte KILL = 23;
    private const byte REPORT_FLOAT = 26;
    private const byte CONFIGURE = 32;
    private const byte START_PROGRAM = 45;
    private const byte STOP_PROGRAM = 46;
    private const byte ERASE_FLASH = 51;
    private const byte WRITE_FLASH = 52;
    private const byte GET_CONF_REVISION = 55;
    private const byte SET_POWER_SUPPLY = 64;
    private const byte SET_LICENCE = 70;
    private const byte GET_LICENCE = 71;
    private const byte SET_TRIGGER_POLARITY = 106;

    private const byte RESPONSE_OK = 1;
    private const byte RESPONSE_REJECTED = 2;

    public const int VELOCITY = 1;
    private const int FEEDBACK_POSITION = 9;
    private const int FEEDBACK_VELOCITY = 10;
    private const int POSITION_ERROR = 12;
    private const int STATUS = 900;
    private const int PROGRAM_STATUS = 901;
    private const int XMS_CHECKSUM = 950;
    private const int XMS_LENGTH = 951;
    public const int USER_VARIABLE_00 = 1000;
    public const int USER_VARIABLE_19 = 1019;
    public const int IO1 = 2001;
    public const int IO2 = 2002;
    public const int IO3 = 2003;
    public const int FLAG_HOME = 2012;

    private const uint SCRIPT_RUN = 0x01;
    private const uint MOVING = 0x04;
    private const uint SERVO_ACTIVE = 0x08;

    private const int PROGRAM_NOT_EXECUTED = 0;
    private const int PROGRAM_RUNNING = 1;
    private const int PROGRAM_TERMINATED = 3;
    private const int SOFTWARE_LIMIT_SWITCH = 102;

    private const int WAITING = -1;
    private const int HOME = 1;
    private const int MOVE = 2;
    private const int HALT = 4;
    private const int TUNING = 6;

    private const int FLASH_CHUNK = 40;
    private const int TICK = 10;

    #endregion

    #region Inner Classes

    /// <summary>
    /// One axis: its parameters, flash and script, and the legs of the motion under way.
    /// </summary>
    private class Axis
    {
        public Dictionary<int, float> Parameters = new Dictionary<int, float>();
        public Dictionary<int, uint> Configuration = new Dictionary<int, uint>();
        public List<byte> Flash = new List<byte>();
        public int FlashErases;
        public bool ScriptRun;
        public bool ServoActive;
        public int ErrorCode = PROGRAM_NOT_EXECUTED;
        public int Routine = WAITING;
        public bool PastTravel;
        public double Position;
        public double Speed;
        public Queue<double> Legs = new Queue<double>();
        public double Travelled;
        public double Lowest;
        public double Highest;
        public Stopwatch RoutineClock = new Stopwatch();

        public float this[int nParameter]
        {
            get { float value; return Parameters.TryGetValue(nParameter, out value) ? value : 0; }
            set { Parameters[nParameter] = value; }
        }
    }

    #endregion

    #region Fields

    private object m_Lock = new object();
    private UdpClient m_Server;
    private UdpClient m_Discovery;
    private Timer m_Timer;
    private Stopwatch m_Clock = Stopwatch.StartNew();
    private double m_dLastTick;
    private Dictionary<int, Axis> m_Axes = new Dictionary<int, Axis>();
    private byte[] m_Licence = new byte[0];
    private byte m_nPowerSupplies;
    private byte m_nTriggerPolarity;

    #endregion

    /// <summary>
    /// Starts answering. electrometerDetect sets the electrometer detect lines that read active
    /// (low) on Io1: bit 0 is the X axis's line and bit 1 the Y axis's.
    /// </summary>
    public XcdController(int electrometerDetect)
    {
        for (int nChannel = 1; nChannel <= 3; nChannel++)
        {
            Axis axis = new Axis();
            axis[IO1] = (electrometerDetect & (1 << (nChannel - 1))) != 0 && nChannel < 3 ? 0 : 1;
            axis[IO2] = 1;
            axis[IO3] = 1;
            m_Axes[nChannel] = axis;
        }
        m_Server = new UdpClient(new IPEndPoint(IPAddress.Loopback, PORT));
        m_Discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, DISCOVERY_PORT));
        new Thread(() => Serve(m_Server, Answer)) { IsBackground = true }.Start();
        new Thread(() => Serve(m_Discovery, request => Encoding.ASCII.GetString(request) == "DISCOVER" ? Encoding.ASCII.GetBytes(MODEL) : null)) { IsBackground = true }.Start();
        m_Timer = new Timer(Tick, null, TICK, TICK);
    }

    public void Dispose()
    {
        m_Timer.Dispose();
        m_Server.Close();
        m_Discovery.Close();
    }

    #region Stand-in read-back

    public float GetParameter(int nChannel, int nParameter)
    {
        lock (m_Lock) { return m_Axes[nChannel][nParameter]; }
    }

    public uint GetConfiguration(int nChannel, int nParameter)
    {
        lock (m_Lock) { return m_Axes[nChannel].Configuration[nParameter]; }
    }

    public int GetFlashErases(int nChannel)
    {
        lock (m_Lock) { return m_Axes[nChannel].FlashErases; }
    }

    public byte PowerSupplies
    {
        get { lock (m_Lock) { return m_nPowerSupplies; } }
    }

    public byte TriggerPolarity
    {
        get { lock (m_Lock) { return m_nTriggerPolarity; } }
    }

    #endregion

    #region Protocol

    private static void Serve(UdpClient client, Func<byte[], byte[]> answer)
    {
        try
        {
            while (true)
            {
                IPEndPoint remote = null;
                byte[] request = client.Receive(ref remote);
                byte[] reply = answer(request);
                if (reply != null)
                {
                    client.Send(reply, reply.Length, remote);
                }
            }
        }
        catch (ObjectDisposedException)
        {
        }
        catch (SocketException)
        {
        }
    }

    /// <summary>
    /// The frame is the start mark FC 18, the frame size, the sequence number (echoed in the
    /// reply) and a last word (2 in a request, the error code 0 in a reply). Its body holds the
    /// commands as channel, length, command and parameters; the reply holds one reply per
    /// command as channel, length, command, response code and payload.
    /// </summary>
    private byte[] Answer(byte[] request)
    {
        if (request.Length < 8 || request[0] != 0xFC || request[1] != 0x18)
        {
            return null;
        }
        BinaryReader reader = new BinaryReader(new MemoryStream(request, 8, Math.Min(BitConverter.ToUInt16(request, 2), request.Length) - 8));
        MemoryStream body = new MemoryStream();
        lock (m_Lock)
        {
            while (reader.BaseStream.Position + 3 <= reader.BaseStream.Length)
            {
                byte nChannel = reader.ReadByte();
                int nLength = reader.ReadByte();
                byte nCommand = reader.ReadByte();
                byte[] parameters = reader.ReadBytes(nLength - 1);
                byte[] payload = Run(nChannel, nCommand, parameters);
                body.WriteByte(nChannel);
                body.WriteByte((byte)(2 + (payload == null ? 0 : payload.Length)));
                body.WriteByte(nCommand);
                body.WriteByte(payload == null ? RESPONSE_REJECTED : RESPONSE_OK);
                if (payload != null)
                {
                    body.Write(payload, 0, payload.Length);
                }
            }
        }
        MemoryStream reply = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(reply);
        writer.Write(new byte[] { 0xFC, 0x18 });
        writer.Write((ushort)(8 + body.Length));
        writer.Write(BitConverter.ToUInt16(request, 4));
        writer.Write((ushort)0);
        writer.Write(body.ToArray());
        return reply.ToArray();
    }

    /// <summary>
    /// Runs one command and returns its reply payload, or null to reject it.
    /// </summary>
    private byte[] Run(int nChannel, byte nCommand, byte[] parameters)
    {
        Axis axis;
        m_Axes.TryGetValue(nChannel, out axis);
        if (axis == null && nChannel != CPU)
        {
            return null;
        }
        switch (nCommand)
        {
            case GET_VERSION:
                return new byte[] { 4, 3, 2, 1 }.Concat(BitConverter.GetBytes(axis == null ? SERIAL_NUMBER : 0)).Concat(new byte[] { 0, 2 }).ToArray();
            case GET_CONF_REVISION:
                return Encoding.ASCII.GetBytes("XCD stand-in axis " + "XYZ"[nChannel - 1] + " configuration 1");
            case SET_POWER_SUPPLY:
                m_nPowerSupplies = parameters[0];
                return new byte[0];
            case SET_TRIGGER_POLARITY:
                m_nTriggerPolarity = parameters[0];
                return new byte[0];
            case GET_LICENCE:
                return m_Licence;
            case SET_LICENCE:
                m_Licence = parameters.Skip(1).ToArray();
                return new byte[0];
        }
        if (axis == null)
        {
            return null;
        }
        switch (nCommand)
        {
            case REPORT_FLOAT:
                List<byte> values = new List<byte>();
                for (int n = 0; n + 1 < parameters.Length; n += 2)
                {
                    values.AddRange(Report(axis, BitConverter.ToUInt16(parameters, n)));
                }
                return values.ToArray();
            case ASSIGN_FLOAT:
                Assign(axis, BitConverter.ToUInt16(parameters, 0), BitConverter.ToSingle(parameters, 2));
                return new byte[0];
            case CONFIGURE:
                axis.Configuration[BitConverter.ToUInt16(parameters, 0)] = BitConverter.ToUInt32(parameters, 2);
                return new byte[0];
            case KILL:
            case DISABLE:
                axis.Legs.Clear();
                axis.ServoActive = false;
                if (axis.Routine != WAITING && axis.ScriptRun)
                {
                    axis[USER_VARIABLE_19] = WAITING;
                }
                axis.Routine = WAITING;
                return new byte[0];
            case STOP_PROGRAM:
                axis.ScriptRun = false;
                axis.ErrorCode = PROGRAM_TERMINATED;
                return new byte[0];
            case START_PROGRAM:
                axis.ScriptRun = FindProgram(axis.Flash.ToArray()) != null;
                axis.ErrorCode = axis.ScriptRun ? PROGRAM_RUNNING : PROGRAM_NOT_EXECUTED;
                axis.Routine = WAITING;
                axis[USER_VARIABLE_19] = WAITING;
                return new byte[0];
            case ERASE_FLASH:
                axis.Flash.Clear();
                axis.FlashErases++;
                axis.ScriptRun = false;
                axis.ErrorCode = PROGRAM_NOT_EXECUTED;
                return new byte[0];
            case WRITE_FLASH:
                int nOffset = parameters[3] * FLASH_CHUNK;
                while (axis.Flash.Count < nOffset + parameters.Length - 4)
                {
                    axis.Flash.Add(0xFF);
                }
                for (int n = 4; n < parameters.Length; n++)
                {
                    axis.Flash[nOffset + n - 4] = parameters[n];
                }
                return new byte[0];
            case RESTORE_PARAMETERS:
                return new byte[0];
            default:
                return null;
        }
    }

    /// <summary>
    /// Floats, except the status words and the flash program's checksum and length, which are
    /// raw 32-bit words.
    /// </summary>
    private byte[] Report(Axis axis, int nParameter)
    {
        bool bMoving = axis.Legs.Count > 0;
        switch (nParameter)
        {
            case STATUS:
                return BitConverter.GetBytes((axis.ScriptRun ? SCRIPT_RUN : 0) | (bMoving ? MOVING : 0) | (axis.ServoActive ? SERVO_ACTIVE : 0));
            case PROGRAM_STATUS:
                return BitConverter.GetBytes(((uint)axis.ErrorCode << 16) | (uint)Math.Max(0, axis.Routine));
            case XMS_CHECKSUM:
            case XMS_LENGTH:
                byte[] program = FindProgram(axis.Flash.ToArray());
                uint nValue = program == null ? 0 : nParameter == XMS_CHECKSUM ? Adler32(program.Skip(12)) : (uint)program.Length - 8;
                return BitConverter.GetBytes(nValue);
            case FEEDBACK_POSITION:
                return BitConverter.GetBytes((float)axis.Position);
            case FEEDBACK_VELOCITY:
                return BitConverter.GetBytes(bMoving ? (float)axis.Speed : 0f);
            case POSITION_ERROR:
                // The axis lags 1 ms of its travel behind the profile while it moves.
                return BitConverter.GetBytes(bMoving ? (float)(axis.Speed * 1e-3) : 0f);
            default:
                return BitConverter.GetBytes(axis[nParameter]);
        }
    }

    #endregion

    #region Script

    /// <summary>
    /// A routine number written to UserVariable19 runs that routine while the script runs. Home,
    /// Move and Tuning turn the servo on; Halt stops the axis and turns it off.
    /// </summary>
    private void Assign(Axis axis, int nParameter, float fValue)
    {
        axis[nParameter] = fValue;
        if (nParameter != USER_VARIABLE_19 || !axis.ScriptRun || (int)fValue == WAITING)
        {
            return;
        }
        float[] args = Enumerable.Range(USER_VARIABLE_00, 5).Select(n => axis[n]).ToArray();
        axis.Routine = (int)fValue;
        axis.Legs.Clear();
        axis.PastTravel = false;
        axis.Travelled = 0;
        axis.Lowest = axis.Highest = axis.Position;
        axis.RoutineClock.Restart();
        switch (axis.Routine)
        {
            case HOME:
                axis.Legs.Enqueue(0);
                break;
            case MOVE:
                axis.PastTravel = args[0] < 0 || args[0] > TRAVEL;
                axis.Legs.Enqueue(Math.Max(0, Math.Min(TRAVEL, args[0])));
                break;
            case TUNING:
                double dHigh = Math.Min(TRAVEL, args[1] + args[2]);
                double dLow = Math.Max(0, args[0] - args[2]);
                for (int nCycle = 0; nCycle < args[3]; nCycle++)
                {
                    axis.Legs.Enqueue(args[4] >= 0 ? dHigh : dLow);
                    axis.Legs.Enqueue(args[4] >= 0 ? dLow : dHigh);
                }
                break;
            case HALT:
                axis.ServoActive = false;
                break;
        }
        axis.ServoActive |= axis.Legs.Count > 0;
        if (axis.Legs.Count == 0)
        {
            EndRoutine(axis);
        }
    }

    /// <summary>
    /// Ends the routine when its motion is done: Home sets FlagHome and the homed initial
    /// position, a Move past the travel stops the script with the soft limit error, and Tuning
    /// reports its run in UserVariable05, 06, 10, 11, 13 and 14.
    /// </summary>
    private void EndRoutine(Axis axis)
    {
        switch (axis.Routine)
        {
            case HOME:
                axis[FLAG_HOME] = 1;
                axis[USER_VARIABLE_00 + 6] = HOMED_INITIAL_POSITION;
                break;
            case MOVE:
                if (axis.PastTravel)
                {
                    axis.ErrorCode = SOFTWARE_LIMIT_SWITCH;
                    axis.ScriptRun = false;
                    axis.Routine = WAITING;
                    return;
                }
                break;
            case TUNING:
                axis[USER_VARIABLE_00 + 5] = axis[USER_VARIABLE_00 + 3];
                axis[USER_VARIABLE_00 + 6] = (float)axis.Travelled;
                axis[USER_VARIABLE_00 + 10] = 1;
                axis[USER_VARIABLE_00 + 11] = (float)axis.RoutineClock.Elapsed.TotalSeconds;
                axis[USER_VARIABLE_00 + 13] = (float)axis.Lowest;
                axis[USER_VARIABLE_00 + 14] = (float)axis.Highest;
                break;
        }
        if (axis.Routine != WAITING && axis.ScriptRun)
        {
            axis[USER_VARIABLE_19] = WAITING;
        }
        axis.Routine = WAITING;
    }

    /// <summary>
    /// Moves each axis along its legs at its Velocity.
    /// </summary>
    private void Tick(object state)
    {
        lock (m_Lock)
        {
            double dNow = m_Clock.Elapsed.TotalSeconds;
            double dElapsed = dNow - m_dLastTick;
            m_dLastTick = dNow;
            foreach (Axis axis in m_Axes.Values)
            {
                if (axis.Legs.Count == 0)
                {
                    continue;
                }
                double dTarget = axis.Legs.Peek();
                double dStep = Math.Abs(axis[VELOCITY]) * dElapsed;
                axis.Speed = Math.Sign(dTarget - axis.Position) * Math.Abs(axis[VELOCITY]);
                double dMoved = Math.Min(dStep, Math.Abs(dTarget - axis.Position));
                axis.Position += Math.Sign(dTarget - axis.Position) * dMoved;
                axis.Travelled += dMoved;
                axis.Lowest = Math.Min(axis.Lowest, axis.Position);
                axis.Highest = Math.Max(axis.Highest, axis.Position);
                if (axis.Position == dTarget)
                {
                    axis.Legs.Dequeue();
                    if (axis.Legs.Count == 0)
                    {
                        EndRoutine(axis);
                    }
                }
            }
        }
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// The program block in the flash: a 4-byte checksum, the marker 0x51 0xAA and a 2-byte
    /// length counted from the checksum, where the checksum is the Adler-32 of length - 4 bytes
    /// from the marker. Null when the flash holds none.
    /// </summary>
    private static byte[] FindProgram(byte[] flash)
    {
        for (int n = 4; n + 3 < flash.Length; n++)
        {
            if (flash[n] == 0x51 && flash[n + 1] == 0xAA)
            {
                int nLength = BitConverter.ToUInt16(flash, n + 2);
                if (nLength >= 8 && n - 4 + nLength <= flash.Length && BitConverter.ToUInt32(flash, n - 4) == Adler32(flash.Skip(n).Take(nLength - 4)))
                {
                    return flash.Skip(n - 4).Take(nLength).ToArray();
                }
            }
        }
        return null;
    }

    private static uint Adler32(IEnumerable<byte> data)
    {
        uint s1 = 1;
        uint s2 = 0;
        foreach (byte b in data)
        {
            s1 = (s1 + b) % 65521;
            s2 = (s2 + s1) % 65521;
        }
        return (s2 << 16) + s1;
    }

    #endregion
}
