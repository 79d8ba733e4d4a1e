using System;
using JalviRel.CommsLibrary;

namespace JalviRel.DeviceInterface.ZenviraXCD.Response
{
    /// <summary>
    /// This class describes a response to a version request of the XCD controller, including the Application version
    /// </summary>
    public class XcdVersion : ResponseXCDBase
    {
    Version m_nFirmware;
    uint m_nSerial;
    Version m_nApplication;

        public XcdVersion()
        {
        }

        #region Properties
        /// <value>
        /// This property defines the XCD firmware version
        /// </value>
        public Version Firmware
        {
            get
            {
                return m_nFirmware;
            }
        }

        /// <value>
        /// This property defines the XCD serial number
        /// </value>
        public uint Serial
        {
            get
            {
                return m_nSerial;
            }
        }

        /// <value>
        /// This property defines the XCD application version
        /// </value>
        public Version Application
        {
            get
            {
                return m_nApplication;
            }
            set
            {
                m_nApplication = value;
            }
        }
        #endregion

        #region Access methods
        /// <summary>
        /// The payload is 10 bytes: firmware as build, revision, minor and major bytes, then a
        /// 32-bit serial, then application minor and major. Example: firmware bytes 4,3,2,1 give
        /// 1.2.3.4. The length field is not used, so any extra payload stays unread.
        /// </summary>
        public override void Read(ResponseReaderBin reader)
        {
            base.Read(reader);
            if ((reader.Length - reader.Position) < 10)
            {
                throw new CommsInsufficientDataException();
            }
            int iBuild = reader.ReadByte();
            int iRev = reader.ReadByte();
            int iMinor = reader.ReadByte();
            int iMajor = reader.ReadByte();
            m_nFirmware = new Version(iMajor, iMinor, iRev, iBuild);
            m_nSerial = reader.ReadUInt32();
            iMinor = reader.ReadByte();
            iMajor = reader.ReadByte();
            m_nApplication = new Version(iMajor, iMinor);
        }

        public override string ToString()
        {
            return base.ToString() + string.Format(" (fw:{0}, sn:{1}, app:{2})", Firmware, Serial, Application);
        }
        #endregion
    }
}
