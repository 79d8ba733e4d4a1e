using System;

namespace JalviRel.CommsLibrary
{
    /// <summary>
    /// A fault of the link to an instrument.
    /// </summary>
    public class CommsException : Exception
    {
        public CommsException()
            : base()
        {
        }

        public CommsException(string message)
            : base(message)
        {
        }

        public CommsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The other end reset the link (its port refused the datagram); the command may be sent
    /// again.
    /// </summary>
    public class CommsResetException : CommsException
    {
        public CommsResetException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// A fault of an instrument or of talking to it.
    /// </summary>
    public class InstrumentException : Exception
    {
        public InstrumentException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// A command that got no reply, or a wrong one. Either may be null.
    /// </summary>
    public class InstrumentCommandException : InstrumentException
    {
        private CommandBase m_Command;
        private ResponseBase m_Response;

        public InstrumentCommandException(string message, CommandBase command, ResponseBase response)
            : base(message, null)
        {
            m_Command = command;
            m_Response = response;
        }

        public CommandBase Command
        {
            get { return m_Command; }
        }

        public ResponseBase Response
        {
            get { return m_Response; }
        }
    }
}
