/*
 * A licence reply whose payload ResponseByte keeps as raw bytes.
 */
using JalviRel.CommsLibrary;

namespace JalviRel.DeviceInterface.ZenviraXCD.Response
{
    public class LicenceData : ResponseByte
    {
        #region Constructors
        public LicenceData(): base()
        {
        }
        #endregion
    }
}
