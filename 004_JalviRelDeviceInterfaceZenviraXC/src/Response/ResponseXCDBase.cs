using System;
using JalviRel.CommsLibrary;

namespace JalviRel.DeviceInterface.ZenviraXCD.Response
{
    /// <summary>
    /// This class describes the base response class for all responses to commands sent to an XCD controller.
    /// It also abstracts the responses common header information
    /// </summary>
    public class ResponseXCDBase : ResponseBase
    {
        protected const int HEADER_LENGTH = 4;

        private int m_nLength = 0;
        private EChannel m_eChannel = 0x00;
        private ECommandId m_eCommand = 0x00;
        private EResponseCode m_eResponseCode = EResponseCode.Unknown;

        public ResponseXCDBase()
        {
        }

        public EChannel Channel
        {
            get
            {
                return m_eChannel;
            }
        }

        #region Properties
        /// <summary>
        /// This property defines the Command ID in the response
        /// </summary>
        public ECommandId CommandID
        {
            get
            {
                return m_eCommand;
            }
        }

        /// <summary>
        /// This property defines the <ref>EResponseCode</ref> in the response
        /// </summary>
        public EResponseCode ResponseCode
        {
            get
            {
                return m_eResponseCode;
            }
        }
        #endregion

        /// <summary>
        /// Only ResponseReaderBin is accepted; any other IResponseReader throws
        /// InvalidCastException.
        /// </summary>
        public override void Read(IResponseReader reader)
        {
            Read((ResponseReaderBin)reader);
        }

        /// <summary>
        /// This method reads the common header information from the response stream
        /// </summary>
        /// <param name="reader">The reader to use</param>
        /// <remarks>
        /// Format is :
        /// 1 Byte = Channel ID
        /// 1 Byte = length
        /// 1 Byte = Command
        /// 1 Byte = Return Code
        /// </remarks>
        public virtual void Read(ResponseReaderBin reader)
        {
            // Checked before any byte is consumed, so a short buffer leaves Position unchanged.
            if ((reader.Length - reader.Position) < HEADER_LENGTH)
            {
                throw new CommsInsufficientDataException();
            }
            m_eChannel = (EChannel)reader.ReadByte();
            // The length byte excludes the channel and length bytes, so adding 2 gives the full
            // reply size. Example: a length byte of 6 gives 8, which is the 4-byte header plus 4
            // payload bytes.
            m_nLength = (int)2 + reader.ReadByte();
            m_eCommand = (ECommandId)reader.ReadByte();
            m_eResponseCode = (EResponseCode)reader.ReadByte();
        }

        /// <summary>
        /// Zero until Read has run.
        /// </summary>
        public override int GetSize()
        {
            return m_nLength;
        }

        public override string ToString()
        {
            return string.Format("{0} - {1} : {2}", m_eChannel, m_eCommand, m_eResponseCode);
        }
    }
}
