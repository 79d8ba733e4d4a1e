/*
 * Reads a reply whose payload is a run of 32-bit values. Each value is kept as its raw four bytes,
 * so callers can view it either as a float or as an unsigned integer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalviRel.CommsLibrary;

namespace JalviRel.DeviceInterface.ZenviraXCD.Response
{
    public class Report32 : ResponseXCDBase
    {
        List<byte[]> m_aRawValues;

        public Report32()
        {
            m_aRawValues = new List<byte[]>();
        }

        #region Properties
        public float[] AsFloat
        {
            get
            {
                // Builds a fresh array on each call by converting every stored chunk with
                // BitConverter, which uses the host's byte order.
                var ret = (from x in m_aRawValues
                           select BitConverter.ToSingle(x, 0)).ToArray();
                return ret;
            }
        }

        public UInt32[] AsUInt32
        {
            get
            {
                var ret = (from x in m_aRawValues
                           select BitConverter.ToUInt32(x, 0)).ToArray();
                return ret;
            }
        }

        #endregion

        #region Accessor methods
        public int Count
        {
            get
            {
                return m_aRawValues.Count;
            }
        }

        /// <summary>
        /// The index must be below Count, or the list indexer throws.
        /// </summary>
        public float GetFloat(int index)
        {
            return BitConverter.ToSingle(m_aRawValues[index],0);
        }

        public UInt32 GetUInt32(int index)
        {
            return BitConverter.ToUInt32(m_aRawValues[index], 0);
        }
        #endregion

        public override void Read(ResponseReaderBin reader)
        {
            base.Read(reader);
            int iLen = GetSize() - HEADER_LENGTH;
            if ((reader.Length - reader.Position) < iLen)
            {
                throw new CommsInsufficientDataException();
            }
            // Takes four bytes per value. A ten-byte payload gives two values, and the last two
            // bytes are left unread.
            while (iLen >= 4)
            {
                // Read appends to the list, so a second Read on the same object adds to the values
                // it already holds.
                m_aRawValues.Add(reader.ReadBytes(4));
                iLen -= 4;
            }
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
