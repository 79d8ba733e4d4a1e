/*
 * Reads a reply whose payload is a run of signed 16-bit integers and stores them as ints.
 */
using System.Collections.Generic;
using JalviRel.CommsLibrary;

namespace JalviRel.DeviceInterface.ZenviraXCD.Response
{
    public class Report16 : ResponseXCDBase
    {
        List<int> m_anValues;

        public Report16()
        {
            m_anValues = new List<int>();
        }

        /// <summary>
        /// Retrieves the Signed 16bit values from the response
        /// </summary>
        public int[] Values
        {
            // ToArray returns a copy, so callers cannot change the stored list.
            get { return m_anValues.ToArray(); }
        }

        public override void Read(ResponseReaderBin reader)
        {
            base.Read(reader);
            int iLen = GetSize() - HEADER_LENGTH;
            if ((reader.Length - reader.Position) < iLen)
            {
                throw new CommsInsufficientDataException();
            }
            // Consumes two bytes per value. A six-byte payload gives three values, and an odd last
            // byte is left unread.
            while (iLen >= 2)
            {
                m_anValues.Add((int)(reader.ReadInt16()));
                iLen -=2;
            }
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
