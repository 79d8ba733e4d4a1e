/*
 * Thrown by the response Read methods when a buffer holds fewer bytes than a header or its
 * declared payload needs.
 */
using System;
using JalviRel.CommsLibrary;

namespace JalviRel.DeviceInterface.ZenviraXCD
{
    public class CommsInsufficientDataException : CommsException
    {
        public CommsInsufficientDataException()
            : base()
        {
        }

        public CommsInsufficientDataException(string message)
            : base(message)
        {
        }

        public CommsInsufficientDataException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
