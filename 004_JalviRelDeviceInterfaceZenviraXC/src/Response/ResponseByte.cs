/*
 * Keeps the whole payload after the header as a byte array, and LicenceData builds on it.
 */
using JalviRel.CommsLibrary;

namespace JalviRel.DeviceInterface.ZenviraXCD.Response
{
    public class ResponseByte : ResponseXCDBase
    {
        private byte[] m_aValues;

        public ResponseByte()
        {
            // The array is empty, not null, before Read runs.
            m_aValues = new byte[0];
        }

        public byte[] Values
        {
            // Returns the stored array itself, so any change a caller makes is seen by this
            // object.
            get { return m_aValues; }
        }

        public override void Read(ResponseReaderBin reader)
        {
            base.Read(reader);
            int iLen = GetSize() - HEADER_LENGTH;
            if ((reader.Length - reader.Position) < iLen)
            {
                throw new CommsInsufficientDataException();
            }
            m_aValues = reader.ReadBytes(iLen);
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
