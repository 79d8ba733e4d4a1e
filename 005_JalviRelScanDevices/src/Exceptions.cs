using System;

namespace JalviRel.ScanDevices
{
    /// <summary>
    /// Carries an error that a device reports through DeviceErrorOccurred.
    /// </summary>
    public class DeviceErrorEventArgs : EventArgs
    {
        private Exception m_Exception;

        public DeviceErrorEventArgs(Exception exception)
        {
            m_Exception = exception;
        }

        public Exception Exception
        {
            get { return m_Exception; }
        }
    }

    /// <summary>
    /// An error whose message is meant for the user.
    /// </summary>
    public class DeviceUserMsgException : Exception
    {
        public DeviceUserMsgException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// An error of the device itself.
    /// </summary>
    public class DeviceErrorException : Exception
    {
        public DeviceErrorException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
