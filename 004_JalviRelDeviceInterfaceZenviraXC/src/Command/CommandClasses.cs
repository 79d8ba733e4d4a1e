/*
 * Builds device commands and serialises them to a binary writer. Each command is written as a
 * channel byte, a length byte, a command byte and then its parameters. CommandXCDBase.Write emits
 * the header and calls the virtual GetLength and WriteParameters, which subclasses override
 * together so that the length byte matches the bytes they write. Generic bases carry a params list
 * of bytes, Int16, Int32, floats or parameter IDs. Small subclasses fix a command identifier, a
 * channel or constant leading bytes. TimeOut lets a command report a wait other than the default 0
 * to whatever code reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;

using JalviRel.CommsLibrary;

namespace JalviRel.DeviceInterface.ZenviraXCD.Command
{    
    /// <summary>
    /// Base class for all commands.  This overrides the base class Write method to call the
    /// BIN version which gives access to the additional methods on the new serial interface
    /// This class builds the header part of the command, see virtual methods GetLength and
    /// WriteParameters for the command specific parts
    /// </summary>
    public class CommandXCDBase : CommandBase
    {        
        #region Data Members

        /// <summary>
        /// Sent as the first byte of every command; the parameterless constructor leaves it at the
        /// enum's default value.
        /// </summary>
        private EChannel m_eChannel;
        private ECommandId m_eCommand;

        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public CommandXCDBase()
        {
            // Only the command is set here, so the channel keeps the enum's default value.
            m_eCommand = ECommandId.NONE;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CommandXCDBase( EChannel channel, ECommandId command )
        {
            m_eChannel = channel;
            m_eCommand = command;
        }

        #endregion Constructors

        #region Properties

        public EChannel Channel
        {
            get { return m_eChannel; }
        }

        public ECommandId Command
        {
            get { return m_eCommand; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Casts the writer to CommandWriterBin, so any other ICommandWriter implementation throws
        /// InvalidCastException; the cast makes the call bind to the overload below rather than
        /// recurse into this one.
        /// </summary>
        public override void Write( ICommandWriter writer )
        {
            this.Write( (CommandWriterBin) writer );
        }

        /// <summary>
        /// The header order is channel, length, command, then parameters. For a CommandInt16 with
        /// two values the length byte is 1 + 2*2 = 5 and seven bytes are written in all, because
        /// the length counts the command byte and the parameters but not the channel or length
        /// bytes.
        /// </summary>
        public virtual void Write( CommandWriterBin writer )
        {
            writer.Write( (byte) m_eChannel );
            // The cast keeps only the low 8 bits, so a command whose GetLength exceeds 255 gets a
            // wrapped length byte.
            writer.Write( (byte) GetLength() );
            writer.Write( (byte) m_eCommand );
            WriteParameters( writer );
        }

        /// <summary>
        /// The default writes nothing, which matches the base GetLength of 1 for commands that
        /// consist of only a command byte.
        /// </summary>
        protected virtual void WriteParameters( CommandWriterBin writer )
        {
        }

        /// <summary>
        /// Counts the command byte. Overrides add their own parameter bytes to base.GetLength() and
        /// must stay in step with WriteParameters.
        /// </summary>
        protected virtual int GetLength()
        {
            return 1;
        }

        public override string ToString()
        {
            return m_eCommand.ToString();
        }

        /// <summary>
        /// The base value is 0; overrides in this file return 5000 or 10000 for the save, restore,
        /// flash and licence commands.
        /// </summary>
        public virtual int TimeOut
        {
            get { return 0; }
        }
        
        #endregion Methods
    }

    /// <summary>
    /// Simple command, channel, command, byte array of data.  Subclasses are defined for
    /// specific command types that define their ranges
    /// </summary>
    public class CommandByte : CommandXCDBase
    {
        #region Data Members

        /// <summary>
        /// Holds a copy of the constructor's array. Values exposes this list itself, so changes
        /// made through it are written and counted by later Write calls.
        /// </summary>
        private List<byte> m_anValues;

        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Constructor with variable number of parameters
        /// </summary>
        /// <param name="command">Command identifier</param>
        /// <param name="values">list of param values</param>
        public CommandByte( EChannel channel, ECommandId command, params byte[] values )
            : base( channel, command )
        {
            m_anValues = new List<byte>( values );
        }

        #endregion Constructors

        #region Properties

        public List<byte> Values { get { return m_anValues; } }

        #endregion Properties

        #region Methods

        protected override void WriteParameters( CommandWriterBin writer )
        {
            foreach ( byte nValue in m_anValues ) { writer.Write( nValue ); }
        }

        /// <summary>
        /// Counts one byte per value, so three values give 1 + 3 = 4.
        /// </summary>
        protected override int GetLength()
        {
            return base.GetLength() + m_anValues.Count;
        }

        #endregion Methods
    }
    
    /// <summary>
    /// Simple command, channel, command, 16 bit data.  Subclasses are defined for
    /// specific command types that define their ranges
    /// </summary>
    public class CommandInt16 : CommandXCDBase
    {
        #region Data Members

        private List<Int16> m_anValues;

        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Constructor with variable number of parameters
        /// </summary>
        /// <param name="command">Command identifier</param>
        /// <param name="values">list of param values</param>
        public CommandInt16( EChannel channel, ECommandId command, params Int16[] values )
            : base( channel, command )
        {
            m_anValues = new List<Int16>( values );
        }

        #endregion Constructors

        #region Properties

        public List<Int16> Values { get { return m_anValues; } }

        #endregion Properties

        #region Methods

        protected override void WriteParameters( CommandWriterBin writer )
        {
            foreach ( Int16 nValue in m_anValues )  { writer.Write( nValue ); }
        }

        protected override int GetLength()
        {
            // Counts two bytes per Int16, so the writer's Int16 output must be two bytes for the
            // length byte to match; two values give 1 + 4 = 5.
            return base.GetLength() + m_anValues.Count * 2;
        }

        #endregion Methods
    }

    /// <summary>
    /// Simple command, channel, command, 32 bit data.  Subclasses are defined for
    /// specific command types that define their ranges
    /// </summary>
    public class CommandInt32 : CommandXCDBase
    {
        #region Data Members

        private List<Int32> m_anValues;

        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Constructor with variable number of parameters
        /// </summary>
        /// <param name="command">Command identifier</param>
        /// <param name="values">list of param values</param>
        public CommandInt32( EChannel channel, ECommandId command, params Int32[] values )
            : base( channel, command )
        {
            m_anValues = new List<Int32>( values );
        }

        #endregion Constructors

        #region Properties

        public List<Int32> Values { get { return m_anValues; } }

        #endregion Properties

        #region Methods

        protected override void WriteParameters( CommandWriterBin writer )
        {
            foreach ( Int32 nValue in m_anValues ) { writer.Write( nValue ); }
        }

        protected override int GetLength()
        {
            // Counts four bytes per value; the two-value SetIpAddress command gives 1 + 8 = 9.
            return base.GetLength() + m_anValues.Count * 4;
        }

        #endregion Methods
    }

    /// <summary>
    /// Simple command, channel, command, floating point 32 bit data.  Subclasses are defined 
    /// for specific command types that define their ranges
    /// </summary>
    public class CommandFloat : CommandXCDBase
    {
        #region Data Members

        private List<float> m_anValues;

        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Constructor with variable number of parameters
        /// </summary>
        /// <param name="command">Command identifier</param>
        /// <param name="values">list of param values</param>
        public CommandFloat( EChannel channel, ECommandId command, params float[] values )
            : base( channel, command )
        {
            m_anValues = new List<float>( values );
        }

        #endregion Constructors

        #region Properties

        public List<float> Values { get { return m_anValues; } }

        #endregion Properties

        #region Methods

        protected override void WriteParameters( CommandWriterBin writer )
        {
            float fValue;
            // The loop variable widens each float to double, and the next line narrows it back, so
            // the value written is the stored float.
            foreach ( double fSource in m_anValues )
            {
                fValue = (float) fSource;
                writer.Write( fValue );
            }
        }

        protected override int GetLength()
        {
            // Counts four bytes per float, so a single Move position gives 1 + 4 = 5.
            return base.GetLength() + m_anValues.Count * 4;
        }

        #endregion Methods
    }

    /// <summary>
    /// Simple command, channel, command, list of 16 bit values which are NXCD parameter IDs.
    /// </summary>
    public class CommandIntParam : CommandXCDBase
    {
        #region Data Members

        private List<EParamID> m_anValues;

        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Constructor with variable number of parameters
        /// </summary>
        /// <param name="command">Command identifier</param>
        /// <param name="values">list of parameter IDs</param>
        public CommandIntParam( EChannel channel, ECommandId command, params EParamID[] values )
            : base( channel, command )
        {
            m_anValues = new List<EParamID>( values );
        }

        #endregion Constructors

        #region Properties

        public List<EParamID> Values { get { return m_anValues; } }

        #endregion Properties

        #region Methods

        protected override void WriteParameters( CommandWriterBin writer )
        {
            // Each parameter ID is written as its UInt16 value, two bytes apiece, which is what
            // GetLength counts.
            foreach ( EParamID param in m_anValues ) { writer.Write( (UInt16) param ); }
        }

        protected override int GetLength()
        {
            return base.GetLength() + m_anValues.Count * 2;
        }

        #endregion Methods
    }

    /// <summary>
    /// Simple command, channel, command, list of 16 bit values which are NXCD parameter IDs.
    /// </summary>
    public class CommandFloatParam : CommandXCDBase
    {
        #region Data Members

        private List<EParamID> m_anValues;

        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Constructor with variable number of parameters
        /// </summary>
        /// <param name="command">Command identifier</param>
        /// <param name="values">list of parameter IDs</param>
        public CommandFloatParam( EChannel channel, ECommandId command, params EParamID[] values )
            : base( channel, command )
        {
            m_anValues = new List<EParamID>( values );
        }

        #endregion Constructors

        #region Properties

        public List<EParamID> Values { get { return m_anValues; } }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Encoded exactly like CommandIntParam; only the command identifier that subclasses such
        /// as Report32 pass in differs.
        /// </summary>
        protected override void WriteParameters( CommandWriterBin writer )
        {
            foreach ( EParamID param in m_anValues ) { writer.Write( (UInt16) param ); }
        }

        protected override int GetLength()
        {
            return base.GetLength() + m_anValues.Count * 2;
        }

        #endregion Methods
    }

    /// <summary>
    /// Sends any command identifier with no parameters, so its length byte is 1.
    /// </summary>
    public class GenericCommand : CommandXCDBase
    {
        public GenericCommand( EChannel channel, ECommandId command )
            : base( channel, command )
        {
        }
    }

    public class Enable : CommandXCDBase
    {
        public Enable( EChannel channel )
            : base( channel, ECommandId.Enable )
        {
        }
    }

    public class Disable : CommandXCDBase
    {
        public Disable( EChannel channel )
            : base( channel, ECommandId.Disable )
        {
        }
    }

    public class Kill : CommandXCDBase
    {
        public Kill( EChannel channel )
            : base( channel, ECommandId.Kill )
        {
        }
    }

    public class StopProgram : CommandXCDBase
    {
        public StopProgram( EChannel channel )
            : base( channel, ECommandId.StopProgram )
        {
        }
    }

    public class StartProgram : CommandXCDBase
    {
        public StartProgram( EChannel channel )
            : base( channel, ECommandId.StartProgram )
        {
        }
    }

    public class GetVersion : CommandXCDBase
    {
        public GetVersion( EChannel channel )
            : base( channel, ECommandId.GetVersion )
        {
        }
    }

    public class GetConfRevision : CommandXCDBase
    {
        public GetConfRevision( EChannel channel )
            : base( channel, ECommandId.GetConfRevision )
        {
        }
    }

    /// <summary>
    /// Sends the GetConfRevision command identifier with one extra parameter byte, 0x03, giving a
    /// length byte of 2.
    /// </summary>
    public class GetConfSerial : CommandByte
    {
        public GetConfSerial( EChannel channel )
            : base( channel, ECommandId.GetConfRevision, 0x03 )
        {
        }
    }

    public class SetPowerSupplies : CommandByte
    {
        /// <summary>
        /// Always targets the CPU channel. The axes value is cast to a byte, so only its low 8 bits
        /// are sent.
        /// </summary>
        public SetPowerSupplies( int axes )
            : base( EChannel.CPU, ECommandId.SetPowerSupply, (byte) axes )
        {
        }
    }

    /// <summary>
    /// Sets the trigger polarity
    /// </summary>
    public class SetTriggerPolarity : CommandByte
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="activeHigh">true if trigger is active high</param>
        public SetTriggerPolarity( bool activeHigh )
            : base( EChannel.CPU, ECommandId.SetTriggerPolarity, activeHigh == true ? (byte) 0x01 : (byte) 0x00 )
        {
        }
    }

    public class Move : CommandFloat
    {
        public Move( EChannel channel, float position ) :
            base( channel, ECommandId.Move, position )
        {
        }
    }

    /// <summary>
    /// Start and increment are held as doubles but sent as 32-bit floats, followed by the Int32
    /// count, so the length byte is 1 + 12 = 13.
    /// </summary>
    public class PositionPulseInc : CommandXCDBase
    {
        private double m_fStart;
        private double m_fIncrement;
        private int m_nCount;

        /// <summary>
        /// Leaves start, increment and count at zero until they are set through the properties;
        /// Write sends whatever values they hold at the time of the call.
        /// </summary>
        public PositionPulseInc(EChannel channel)
            : base(channel, ECommandId.PositionPulseInc)
        {
        }

        public PositionPulseInc( EChannel channel, double start, double increment, int count )
            : base( channel, ECommandId.PositionPulseInc )
        {
            this.Start = start;
            this.Increment = increment;
            this.Count = count;
        }

        public double Start
        {
            get { return m_fStart; }
            set { m_fStart = value; }
        }

        public double Increment
        {
            get { return m_fIncrement; }
            set { m_fIncrement = value; }
        }

        public int Count
        {
            get { return m_nCount; }
            set { m_nCount = value; }
        }

        protected override void WriteParameters( CommandWriterBin writer )
        {
            writer.Write((float)Start);
            writer.Write((float)Increment);
            writer.Write(Count);
        }

        protected override int GetLength()
        {
            return base.GetLength() + 4 + 4 + 4;
        }
    }


    public class SaveParameters : CommandByte
    {
        /// <summary>
        /// Sends the fixed byte pair 0x00, 0x5A as parameters; RestoreParameters sends the same
        /// pair.
        /// </summary>
        public SaveParameters(EChannel channel) : base(channel, ECommandId.SaveParameters, 0x00, 0x5A) { }

        public override int TimeOut
        {
            get { return 5000; }
        }
    }

    public class RestoreParameters : CommandByte
    {
        public RestoreParameters(EChannel channel) : base(channel, ECommandId.RestoreParameters, 0x00, 0x5A) { }

        public override int TimeOut
        {
            get { return 5000; }
        }
    }

    public class EraseFlash : CommandByte
    {
        /// <summary>
        /// Three fixed bytes give a length byte of 4. Its TimeOut of 10000 is the largest in this
        /// file.
        /// </summary>
        public EraseFlash(EChannel channel) : base(channel, ECommandId.EraseFlash, 0x00, 0x5A, 0x01) { }

        public override int TimeOut
        {
            get { return 10000; }
        }
    }

    public class WriteFlash : CommandByte
    {
        /// <summary>
        /// The largest data block accepted per command. With the four prefix bytes and the command
        /// byte, the length byte reaches at most 1 + 40 + 4 = 45.
        /// </summary>
        public const int CHUNK_SIZE = 40;

        private int m_nChunk;

        public WriteFlash(EChannel channel, int chunk, byte[] buffer) : base(channel, ECommandId.WriteFlash, buffer)
        {
            // The chunk number must fit the single byte WriteParameters writes for it, so it must
            // be between 0 and 255.
            if (chunk < 0 || chunk > 0xFF) throw new ArgumentOutOfRangeException("chunk");
            // An empty buffer passes this check, and the command then sends only the prefix and
            // the chunk byte.
            if (buffer == null || buffer.Length > CHUNK_SIZE) throw new ArgumentException(String.Format("Buffer must contain upto {0} bytes", CHUNK_SIZE));

            m_nChunk = chunk;
        }

        /// <summary>
        /// Takes a slice with LINQ. If start + length runs past the end, Take yields fewer bytes
        /// rather than throwing, and the size check then applies to the shorter slice.
        /// </summary>
        public WriteFlash(EChannel channel, int chunk, byte[] buffer, int start, int length) :
            this(channel, chunk, buffer.Skip(start).Take(length).ToArray())
        {
        }

        public int Chunk { get { return m_nChunk; } }

        public override int TimeOut
        {
            get { return 5000; }
        }

        protected override void  WriteParameters(CommandWriterBin writer)
        {
            // The prefix 0x00, 0x5A, 0x01 is the same as EraseFlash's parameters. It comes before
            // the chunk number, and the data bytes written by the base class follow.
            writer.Write((byte)0x00);
            writer.Write((byte)0x5A);
            writer.Write((byte)0x01);
            writer.Write((byte)Chunk);
            base.WriteParameters(writer);
        }

        protected override int GetLength()
        {
 	        // Adds the four prefix bytes to the base count of 1 plus the data length.
 	        return base.GetLength() + 4;
        }
    }

    public class Assign16 : CommandXCDBase
    {
        EParamID m_eParam;
        int m_nValue;

        /// <summary>
        /// Sends the parameter ID as a UInt16 and then the value as an Int16, so the length byte is
        /// 1 + 2 + 2 = 5.
        /// </summary>
        public Assign16( EChannel channel, EParamID param, int value )
            : base( channel, ECommandId.AssignInt )
        {
            m_eParam = param;
            m_nValue = value;
        }

        public EParamID Param { get { return m_eParam; } }

        public int Value { get { return m_nValue; } }

        protected override void WriteParameters( CommandWriterBin writer )
        {
            writer.Write( (UInt16) m_eParam );
            // The int is truncated to 16 bits, so a value of 40000 is sent as -25536.
            writer.Write( (Int16) m_nValue );
        }

        protected override int GetLength()
        {
            return base.GetLength() + 2 + 2;
        }
    }

    public class Assign32 : CommandXCDBase
    {
        EParamID m_eParam;
        byte[] m_aValue;

        /// <summary>
        /// Each overload stores its value as four raw bytes from BitConverter, in the machine's
        /// byte order. Every overload uses the AssignFloat command identifier, the integer ones
        /// included.
        /// </summary>
        public Assign32( EChannel channel, EParamID param, double value )
            : base( channel, ECommandId.AssignFloat )
        {
            m_eParam = param;
            // The double is narrowed to float first, so any precision beyond single precision is
            // lost.
            m_aValue = BitConverter.GetBytes((float)value);
        }

        public Assign32( EChannel channel, EParamID param, UInt32 value )
            : base( channel, ECommandId.AssignFloat )
        {
            m_eParam = param;
            m_aValue = BitConverter.GetBytes( value );
        }

        public Assign32( EChannel channel, EParamID param, Int32 value )
            : base( channel, ECommandId.AssignFloat )
        {
            m_eParam = param;
            m_aValue = BitConverter.GetBytes( value );
        }

        public EParamID Param { get { return m_eParam; } }

        /// <summary>
        /// All three As properties reinterpret the same four bytes, so only the one that matches
        /// the constructor used returns the original value; for example, an Int32 of -1 read
        /// through AsUint32 gives 4294967295.
        /// </summary>
        public float AsFloat { get { return BitConverter.ToSingle(m_aValue, 0); } }

        public UInt32 AsUint32 { get { return BitConverter.ToUInt32(m_aValue, 0); } }

        public Int32 AsInt32 { get { return BitConverter.ToInt32(m_aValue, 0); } }

        protected override void WriteParameters( CommandWriterBin writer )
        {
            writer.Write((UInt16)m_eParam);
            writer.Write( m_aValue );
        }

        protected override int GetLength()
        {
            // Two bytes of parameter ID plus four bytes of value give 1 + 2 + 4 = 7.
            return base.GetLength() + 2 + 4;
        }
    }

    /// <summary>
    /// Stores and encodes its value the same way as Assign32, but is sent with the Configure
    /// command identifier.
    /// </summary>
    public class Configure : CommandXCDBase
    {
        EParamID m_eParam;
        byte[] m_aValue;

        public Configure( EChannel channel, EParamID param, double value )
            : base( channel, ECommandId.Configure )
        {
            m_eParam = param;
            m_aValue = BitConverter.GetBytes((float)value);
        }

        public Configure( EChannel channel, EParamID param, UInt32 value )
            : base( channel, ECommandId.Configure )
        {
            m_eParam = param;
            m_aValue = BitConverter.GetBytes( value );
        }

        public Configure( EChannel channel, EParamID param, Int32 value )
            : base( channel, ECommandId.Configure )
        {
            m_eParam = param;
            m_aValue = BitConverter.GetBytes( value );
        }

        public EParamID Param { get { return m_eParam; } }

        public float AsFloat { get { return BitConverter.ToSingle( m_aValue, 0 ); } }

        public UInt32 AsUint32 { get { return BitConverter.ToUInt32( m_aValue, 0 ); } }

        public Int32 AsInt32 { get { return BitConverter.ToInt32( m_aValue, 0 ); } }

        protected override void WriteParameters( CommandWriterBin writer )
        {
            writer.Write( (UInt16) m_eParam );
            writer.Write( m_aValue );
        }

        protected override int GetLength()
        {
            return base.GetLength() + 2 + 4;
        }
    }

    /// <summary>
    /// Requests one or more parameter IDs; three IDs give a length byte of 1 + 3*2 = 7.
    /// </summary>
    public class Report16 : CommandIntParam
    {
        public Report16( EChannel channel, params EParamID[] values ) : base( channel, ECommandId.ReportInt, values ) { }
    }

    /// <summary>
    /// Uses the same encoding as Report16, with the ReportFloat command identifier.
    /// </summary>
    public class Report32 : CommandFloatParam
    {
        public Report32( EChannel channel, params EParamID[] values ) : base( channel, ECommandId.ReportFloat, values ) { }
    }

    /// <summary>
    /// Sends the address and then the mask as two Int32 values on the CPU channel.
    /// </summary>
    public class SetIpAddress : CommandInt32
    {
        public SetIpAddress( string ipAddress, string subnetMask )
            : base( EChannel.CPU, ECommandId.SetIp, IpStringToInt( ipAddress ), IpStringToInt( subnetMask ) )
        { }

        /// <summary>
        /// IPAddress.Parse throws FormatException on text it cannot read. BitConverter then reads
        /// the first four address bytes in machine byte order, so on a little-endian machine the
        /// first octet becomes the lowest byte of the result.
        /// </summary>
        private static Int32 IpStringToInt( string address )
        {
            IPAddress ip = IPAddress.Parse( address );
            return BitConverter.ToInt32( ip.GetAddressBytes(), 0 );
        }
    }

    public class SetLicence : CommandByte
    {
        public SetLicence( byte[] licence ) : base( EChannel.CPU, ECommandId.SetLicence, licence )
        {
            // The check runs after the base constructor has copied the data, so Values.Count is
            // the licence length; 60 bytes give a length byte of 1 + 60 + 1 = 62.
            if( Values.Count > 60 ) throw new ArgumentException( "Licence data is too large", "licence" );
        }

        protected override void WriteParameters( CommandWriterBin writer )
        {
            // A single 0x00 byte goes before the licence bytes, and GetLength counts it with its
            // extra 1.
            writer.Write( (byte) 0x00 );

            base.WriteParameters( writer );
        }

        protected override int GetLength()
        {
            return base.GetLength() + 1;
        }

        public override int TimeOut
        {
            get { return 5000; }
        }
    }
}
