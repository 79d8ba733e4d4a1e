/*
 * Reads a configuration revision reply by taking the payload after the four-byte header as ASCII
 * text.
 */
using System.Text;
using JalviRel.CommsLibrary;

namespace JalviRel.DeviceInterface.ZenviraXCD.Response
{
    /// <summary>
    /// This class describes a response to a configuration revision request to the XCD controller
    /// </summary>
    public class ConfigurationRevision : ResponseXCDBase
    {
        string sRevision;

        public ConfigurationRevision()
        {
            // Empty until Read runs.
            sRevision = "";
        }

        #region Properties
        public string Revision
        {
            get
            {
                return sRevision;
            }
        }
        #endregion

        #region Accessor methods
        public override void Read(ResponseReaderBin reader)
        {
            base.Read(reader);
            // The payload length is the header's total size minus the header. For a length byte of
            // 10, GetSize is 12 and eight bytes are read.
            int iLen = GetSize() - HEADER_LENGTH;
            // This is checked before reading, so a partial reply throws instead of giving a short
            // revision string.
            if ((reader.Length - reader.Position) < iLen)
            {
                throw new CommsInsufficientDataException();
            }
            byte[] aData = reader.ReadBytes(iLen);
            sRevision = Encoding.ASCII.GetString(aData);
        }

        public override string ToString()
        {
            return base.ToString() + string.Format(" ({0})", Revision);
        }
        #endregion
    }
}
