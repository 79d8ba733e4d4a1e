/*
 * Holds one axis's status word, its program status and its float parameters keyed by EParamID.
 */
using System.Collections.Generic;

namespace JalviRel.DeviceInterface.ZenviraXCD.Results
{
    public class XcdAxisStatus
    {
        private CommandSetXCD.Status m_Status;
        private CommandSetXCD.ProgramStatus m_ProgramStatus;
        private Dictionary<EParamID, float> m_aParameters = new Dictionary<EParamID, float>();

        public CommandSetXCD.Status Status
        {
            get
            {
                return m_Status;
            }
            set
            {
                m_Status = value;
            }
        }

        public CommandSetXCD.ProgramStatus ProgramStatus
        {
            get
            {
                return m_ProgramStatus;
            }
            set
            {
                m_ProgramStatus = value;
            }
        }

        /// <summary>
        /// There is no setter, so the same dictionary lasts for the object's lifetime and callers
        /// fill it in place.
        /// </summary>
        public Dictionary<EParamID, float> Parameters
        {
            get
            {
                return m_aParameters;
            }
        }
    }
}
