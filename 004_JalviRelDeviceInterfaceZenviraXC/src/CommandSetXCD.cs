/*
 * Supplies the binary XCD protocol plumbing for CommandSetBase: it creates binary command writers
 * and response or result readers over byte buffers, and turns reply bytes into typed response
 * objects. ParseResponse first reads the four-byte header as a generic response. For an accepted
 * reply to one of five known commands, it rewinds the reader and reads the whole reply again into
 * the matching response class. The nested Status and ProgramStatus structs unpack raw 32-bit words
 * from the controller into flags, a program line and an error code, and XcdAxisStatus stores them
 * for each axis.
 */
using System;
using System.IO;
using JalviRel.CommsLibrary;
using JalviRel.DeviceInterface.ZenviraXCD.Response;
using JalviRel.DeviceInterface.ZenviraXCD.Results;

namespace JalviRel.DeviceInterface.ZenviraXCD
{
    public class CommandSetXCD : CommandSetBase
    {
        public const ushort COMMAND_FORMAT = 2;		// Binary format code
        public const char DELIMITER = ',';
        public const char DECIMAL = '.';			// Use this as decimal place - no resultation specific settings please!
        public const int FULL_SCALE_READING = 10000;
        public const int LICENCE_DATA_MAX_LENGTH = 60;
        #region Parameter objects
        /// <summary>
        /// Wraps a raw 32-bit status word as EStatusFields flags, and each property reports whether
        /// one bit is set. Example: a raw value of 0x00000408 makes ServoActive and PositionLoop
        /// true and every other property false.
        /// </summary>
        public struct Status
        {
            [Flags]
            enum EStatusFields : uint
            {
                None = 0x00000000,
                ScriptRun = 0x00000001, //	Program script running
                QueueFull = 0x00000002, //	Move queue full
                Moving = 0x00000004, //	Move in progress
                ServoActive = 0x00000008, //	Motor activated
                OpenLoop = 0x00000100, //	Control mode is open loop
                VelocityLoop = 0x00000200, //	Control mode is velocity loop
                PositionLoop = 0x00000400, //	Control mode is position loop
                FirstBiQuadFilterEnabled = 0x00001000, //	First BiQuad Filter
                SecondBiQuadFilterEnable = 0x00002000, //	Second BiQuad Filter
                NonStopMode = 0x00004000, //	Non-stop mode
                LowResolution = 0x00010000, //	Low resolution mode
                HrMotor = 0x00020000, //	High resolution motor
                InverseFeedback = 0x00040000, //	Inverse feedback
                InverseDriveOutput = 0x00080000, //	Inverse drive output
                SimulationMode = 0x00100000
            }

            /// <summary>
            /// The cast keeps every bit of the raw word, including bits with no enum name, which
            /// the properties simply never test.
            /// </summary>
            EStatusFields m_eStatus;

            public Status(UInt32 rawValue)
            {
                m_eStatus = (EStatusFields)rawValue;
            }

            public bool ScriptRun
            {
                get
                {
                    bool bRet = !((m_eStatus & EStatusFields.ScriptRun) == 0);
                    return bRet;
                }
            }

            public bool QueueFull
            {
                get
                {
                    bool bRet = !((m_eStatus & EStatusFields.QueueFull) == 0);
                    return bRet;
                }
            }

            public bool ServoActive
            {
                get
                {
                    bool bRet = !((m_eStatus & EStatusFields.ServoActive) == 0);
                    return bRet;
                }
            }

            public bool OpenLoop
            {
                get
                {
                    bool bRet = !((m_eStatus & EStatusFields.OpenLoop) == 0);
                    return bRet;
                }
            }

            public bool VelocityLoop
            {
                get
                {
                    bool bRet = !((m_eStatus & EStatusFields.VelocityLoop) == 0);
                    return bRet;
                }
            }

            public bool PositionLoop
            {
                get
                {
                    bool bRet = !((m_eStatus & EStatusFields.PositionLoop) == 0);
                    return bRet;
                }
            }
        };

        /// <summary>
        /// Splits a raw 32-bit program word: the low 16 bits are the script line and the high 16
        /// bits are the error code. Example: 0x00650012 gives ProgramLine 18 and ErrorCode 101,
        /// which is PositionError.
        /// </summary>
        public struct ProgramStatus
        {
            private UInt32 m_nRawValue;

            public ProgramStatus(UInt32 rawValue)
            {
                m_nRawValue = rawValue;
            }

            public int ProgramLine
            {
                get
                {
                    int nRet = (int)(m_nRawValue & 0x0000ffff);
                    return nRet;
                }
            }

            public EErrorCode ErrorCode
            {
                get
                {
                    // The shift leaves a value of up to 16 bits, so codes not named in EErrorCode
                    // still cast but have no name.
                    EErrorCode eRet = (EErrorCode)(m_nRawValue >> 16);
                    return eRet;
                }
            }
        };
        #endregion

        /// <summary>
        /// Returns a new binary writer on every call, so writers are not shared between commands.
        /// </summary>
        public override ICommandWriter GetCommandWriter()
        {
            ICommandWriter oRet = new CommandWriterBin();
            return oRet;
        }

        public override IResponseReader GetResponseReader(byte[] responseBuffer)
        {
            // Null or empty buffers are rejected up front because the reader would have nothing to
            // parse.
            if (responseBuffer == null || responseBuffer.GetLength(0) == 0)
            {
                throw new ArgumentException("responseBuffer is not valid", "responseBuffer");
            }
            IResponseReader oRet = new ResponseReaderBin(responseBuffer);
            return oRet;
        }

        public override ResponseBase ParseResponse(IResponseReader reader)
        {
            // Saved so that the reader can be rewound to the start of this reply for the second,
            // typed read.
            long lngOrgPOs = reader.Position;

            // Enough for the header?
            if ((reader.Length - lngOrgPOs) < 4)
            {
                // Fewer than four bytes means there is no complete header yet, so null is returned
                // and the reader has not moved.
                return null;
            }
            // Read the header
            ResponseXCDBase oHeader = new GenericCommandResponse();
            // The generic class reads only the header (channel, length, command and response code)
            // and leaves the reader just past it.
            oHeader.Read(reader);

            
            bool bParseWithLength = false;
            bool bParseOk = false;

            // Get the correct type and read it in
            if (oHeader.ResponseCode == EResponseCode.Ok)
            {
                // So far so good, so we can parse using the length info
                bParseWithLength = true;
                // Only accepted replies to these five commands have typed payload readers, and any
                // other command keeps the generic header object.
                switch (oHeader.CommandID)
                {
                    case ECommandId.GetVersion:
                        oHeader = new XcdVersion();
                        bParseOk = true;
                        break;
                    case ECommandId.ReportInt:
                        oHeader = new Report16();
                        bParseOk = true;
                        break;
                    case ECommandId.ReportFloat:
                        oHeader = new Report32();
                        bParseOk = true;
                        break;
                    case ECommandId.GetLicence:
                        oHeader = new LicenceData();
                        bParseOk = true;
                        break;
                    case ECommandId.GetConfRevision:
                        oHeader = new ConfigurationRevision();
                        bParseOk = true;
                        break;

                    default:
                        bParseOk = false;
                        break;
                }
            }

            if (bParseOk)
            {
                if (bParseWithLength)
                {
                    // The rewind is needed because each typed Read begins by reading the header
                    // itself; without it the payload would be read as a header. The typed Read
                    // throws CommsInsufficientDataException if the buffer holds less than the
                    // payload the header declares.
                    reader.Seek(lngOrgPOs, System.IO.SeekOrigin.Begin);
                    oHeader.Read(reader);
                }
            }
            // For rejected replies or other commands this is the generic header, with the reader
            // left just past the four header bytes.
            return oHeader;
        }

        public override IResultReader GetResultReader(byte[] resultBuffer)
        {
            if (resultBuffer == null || resultBuffer.GetLength(0) == 0)
            {
                throw new ArgumentException("resultBuffer is not valid", "resultBuffer");
            }
            IResultReader oRet = new ResultReaderBin(resultBuffer);
            return oRet;
        }

        public override ResultBase ParseResult(IResultReader reader)
        {
            return null;
        }
    }
}
