/*
 * Wraps a bounded quantity and reports errors through an event: assigning a new non-empty
 * ErrorMessage raises DeviceErrorOccurred with a DeviceUserMsgException carrying that text, and
 * LimitSetpoint clamps a requested value into the inherited Min..Max range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalviRel.ScanDevices;

namespace JalviRel.DeviceInterface.ZenviraXCD
{
    public class AxisParameter : Parameter, IDeviceError
    {
        public AxisParameter(string quantity, string units, double min, double max, Dictionary<string, double> values) :
            base (quantity, units, min, max, values)
        {
            m_sErrorMessage = string.Empty;
        }

        // IDeviceError implementation

        string m_sErrorMessage;

        public string ErrorMessage
        {
            get { return m_sErrorMessage; }
            set
            {
                // Only a changed value is stored and reported, so the same message assigned twice
                // raises one event, and clearing to null or empty raises none.
                if (!string.Equals(m_sErrorMessage, value))
                {
                    m_sErrorMessage = value;
                    if (!string.IsNullOrEmpty(m_sErrorMessage))
                    {
                        OnDeviceErrorOccurred(new DeviceUserMsgException(m_sErrorMessage));
                    }
                }
            }
        }

        public double LimitSetpoint(double setpoint)
        {
            // Clamps into [Min, Max]; with Min 0 and Max 10, -3 gives 0, 12 gives 10, and 4 stays
            // 4.
            double boundedValue = Math.Max(this.Min, setpoint);
            boundedValue = Math.Min(this.Max, boundedValue);
            return boundedValue;
        }
    
        public event EventHandler<DeviceErrorEventArgs> DeviceErrorOccurred;

        private void OnDeviceErrorOccurred(DeviceErrorEventArgs e)
        {
            if (DeviceErrorOccurred != null)
            {
                DeviceErrorOccurred(this, e);
            }
        }

        private void OnDeviceErrorOccurred(Exception ex)
        {
            OnDeviceErrorOccurred(new DeviceErrorEventArgs(ex));
        }
    }
}
