/*
 * Turns a Motorola S-Record text stream into a flat byte image of 16-bit code memory. Decode reads
 * the stream line by line and checks each line's length and checksum in GetBytes, then acts on the
 * record type. S0 is accepted and ignored, S3 writes its data at an address relative to
 * BaseAddress, and S5 stores the expected count of S3 records, which is checked at the end. The
 * line and record counters are reset at the start of each Decode, and BaseAddress must hold the
 * image's start address before Decode is called.
 */
using System;
using System.IO;
using System.Net;
using System.Globalization;

namespace JalviRel.DeviceInterface.ZenviraXCD
{
    /// <summary>
    /// Defines a Motorola S-Record formatted file
    /// </summary>
    /// <remarks>
    /// The Zenvira Manager produces S-Record formatted files
    /// </remarks>
    public class SRecord
    {
        /// <summary>
        /// -1 means no S5 record has been seen, so the count check is skipped.
        /// </summary>
        private int m_nStoredRecordCount = -1;
        private int m_nRecordCount = 0;
        /// <summary>
        /// A zero-based line index used in error messages.
        /// </summary>
        private int m_nLineCount;
        private uint m_nBaseAddress;

        /// <summary>
        /// The base address of the DSP 16bit code memory as a 32bit word / 2
        /// </summary>
        /// <remarks>Supported devices can only use the lower half of the total memory space
        /// The upper space is RTOS and should never be overwritten before re-boot
        /// </remarks>
        public uint BaseAddress
        {
            get { return m_nBaseAddress; }
            set { m_nBaseAddress = value; }
        }

        public byte[] Decode(Stream stream)
        {
            byte[] ret = null;

            m_nStoredRecordCount = -1;
            m_nRecordCount = 0;
            m_nLineCount = 0;

            using (StreamReader reader = new StreamReader(stream))
            {
                using (MemoryStream memStream = new MemoryStream())
                {
                    using (BinaryWriter binWriter = new BinaryWriter(memStream))
                    {
                        while (!reader.EndOfStream)
                        {
                            // An empty or short line fails in GetBytes before sLine[1] is read,
                            // because GetBytes needs at least four characters.
                            string sLine = reader.ReadLine().Trim();
                            byte[] aLine = GetBytes(sLine);
                            switch (sLine[1])
                            {
                                case '0':
                                    DecodeS0(aLine);
                                    break;
                                case '3':
                                    DecodeS3(aLine, binWriter);
                                    break;
                                case '5':
                                    DecodeS5(aLine);
                                    break;
                                default:
                                    {
                                        throw new ArgumentException(string.Format("Unsupported S-Record data at line: {0} 'S{1}'", m_nLineCount, sLine[1]));
                                    }
                            }
                            m_nLineCount++;
                        }
                        // Only S3 records are counted, and this check runs only when an S5 line
                        // supplied a count.
                        if (m_nStoredRecordCount != -1 && m_nStoredRecordCount != m_nRecordCount)
                        {
                            throw new ArgumentException(string.Format("Number of Records is not correct: {0} / {1}", m_nRecordCount, m_nStoredRecordCount));
                        }
                        // Gaps between written addresses stay as zero bytes, because a
                        // MemoryStream zero-fills when written past its end. Overlapping records
                        // overwrite earlier data.
                        ret = memStream.ToArray();
                    }
                }
            }
            return ret;
        }

        private void DecodeS0(byte[] bytes)
        {
        }

        private void DecodeS3(byte[] bytes, BinaryWriter writer)
        {
            // BitConverter followed by NetworkToHostOrder reads the first four bytes as a
            // big-endian address on any host.
            uint ui = BitConverter.ToUInt32(bytes, 0);
            ui = (uint)(IPAddress.NetworkToHostOrder((int)ui));
            // Addresses count 16-bit words from BaseAddress. With BaseAddress 0x1000, address
            // 0x1010 gives word 0x10, and offsets outside 0 to 0x100000 are rejected.
            int iAddress = (int)(ui - m_nBaseAddress);		// Force the length to match the code base
            if (iAddress < 0 || iAddress > 0x100000)
            {
                throw new ArgumentException(string.Format("Address out of range at line: {0}", m_nLineCount));
            }
            // The word offset times two gives the byte offset, so word 0x10 is written from byte
            // 0x20.
            writer.Seek(iAddress * 2, SeekOrigin.Begin);
            // Each data pair is swapped on write, so bytes 0x12 0x34 are stored as 0x34 0x12.
            for (int i = 4; i < bytes.Length; i += 2)
            {
                writer.Write(bytes[i + 1]);
                writer.Write(bytes[i]);
            }
            m_nRecordCount++;
        }

        private void DecodeS5(byte[] bytes)
        {
            // The two count bytes are read big-endian. S5030001FB yields bytes 00 01 and a stored
            // count of 1.
            ushort us = BitConverter.ToUInt16(bytes, 0);
            us = (ushort)(IPAddress.NetworkToHostOrder((short)us));
            m_nStoredRecordCount = (int)us;
        }

        private byte[] GetBytes(string sLine)
        {
            byte[] aReturn = null;
            if (sLine.Length < 4 || sLine[0] != 'S')
            {
                throw new ArgumentException(string.Format("Invalid S-Record data at line: {0}", m_nLineCount));
            }

            // The count field is the number of bytes after it, including the checksum, so the line
            // must be exactly 4 plus twice the count characters long.
            int iLen = int.Parse(sLine.Substring(2, 2), NumberStyles.AllowHexSpecifier);
            if (2 * iLen != (sLine.Length - 4))
            {
                throw new ArgumentException(string.Format("S-Record data length incorrect at line: {0}", m_nLineCount));
            }

            // The checksum covers the count and every address and data byte, and adding the
            // checksum byte itself must make the low byte 0xFF. For S5030001FB: 3 + 0 + 1 + 0xFB =
            // 0xFF.
            int iCheckSum = iLen;
            // The returned array leaves out the checksum, so it holds count minus one bytes: the
            // address followed by the data.
            iLen--;
            aReturn = new byte[iLen];
            for (int i = 0; i < iLen; i++)
            {
                byte b = byte.Parse(sLine.Substring(4 + (2 * i), 2), NumberStyles.AllowHexSpecifier);
                iCheckSum += b;
                aReturn[i] = b;
            }
            iCheckSum += byte.Parse(sLine.Substring(4 + (2 * iLen), 2), NumberStyles.AllowHexSpecifier);

            if ((iCheckSum & 0xff) != 0xff)
            {
                throw new ArgumentException(string.Format("S-Record checksum incorrect at line: {0}", m_nLineCount));
            }
            return aReturn;
        }
    }
}
