/*
 * Collects one XcdAxisStatus per channel in a dictionary that callers fill through Axes.
 */
using JalviRel.CommsLibrary;
using System.Collections.Generic;

namespace JalviRel.DeviceInterface.ZenviraXCD.Results
{
    public class XcdStatus : ResultXCDBase
    {
        private Dictionary<EChannel, XcdAxisStatus> m_aAxes = new Dictionary<EChannel, XcdAxisStatus>();

        public XcdStatus():base()
        {

        }

        public Dictionary<EChannel, XcdAxisStatus> Axes
        {
            get
            {
                return m_aAxes;
            }
        }

        public XcdAxisStatus this[EChannel axis]
        {
            get
            {
                // Throws KeyNotFoundException for a channel that was never added.
                return Axes[axis];
            }
        }
    }
}
