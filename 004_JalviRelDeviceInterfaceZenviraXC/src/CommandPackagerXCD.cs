/*
 * Wraps outgoing payloads in frames and strips the frame from replies. Each frame has an 8-byte
 * header: a two-byte start mark, the total size, a sequence number and a fourth 16-bit field. Pack
 * writes 2 into that field, and Unpack reads it back as an error code. Pack advances the shared
 * sequence number on every call, and Unpack accepts only a frame carrying that same number, so
 * each reply must be unpacked before the next Pack. Unpack takes one frame from the front of a
 * buffer region and advances the caller's Index and Length so it can be called in a loop.
 */
using System;
using System.IO;

using JalviRel.CommsLibrary;

namespace JalviRel.DeviceInterface.ZenviraXCD
{
    public class CommandPackagerXCD : ICommandPackager
    {
        #region Constants

        /// <summary>
        /// The offset of the size field, just after the two start-mark bytes.
        /// </summary>
        private const Int32 SIZE_OFFSET                     = 2;
        private const Int32 SIZE_LENTGH                     = 2;
        private const Int32 SEQ_NO_LENTGH                   = 2;
        private const Int32 VER_NO_LENTGH                   = 2;

        private const Int32 HEADER_LENGTH                   = 2 +
                                                              SIZE_LENTGH +
                                                              SEQ_NO_LENTGH +
                                                              VER_NO_LENTGH;

        /// <summary>
        /// Keeps the total size, HEADER_LENGTH + Length, within the UInt16 size field, which allows
        /// at most 65527 data bytes.
        /// </summary>
        private const Int32 MAX_DATA_LENGTH                 = 65535 - HEADER_LENGTH;

        #endregion Constants

        #region Class Data

        private static Byte[] SOM_MARK = { 0xFC, 0x18 };
        
        #endregion Class Data

        #region Data Members

        private UInt16 m_nSequenceNumber;

        #endregion Data Members

        #region Constructors

        public CommandPackagerXCD()
        {
            Random rand = new Random();
            // Picks a random starting value from 0 to 65534, because the upper bound of Next is
            // exclusive.
            m_nSequenceNumber = (UInt16) rand.Next( UInt16.MaxValue );
        }

        #endregion Constructors

        #region Properties

        public UInt16 SequenceNumber
        {
            get { return m_nSequenceNumber; }
            set { m_nSequenceNumber = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Writes the header with BinaryWriter, which stores the UInt16 fields little-endian, then
        /// copies Length bytes from Buffer at Index in after it. For 10 data bytes the size field
        /// is 18.
        /// </summary>
        public Byte[] Pack( Byte[] Buffer, Int32 Index, Int32 Length )
        {
            if( Length > MAX_DATA_LENGTH ) throw new ArgumentOutOfRangeException( "Length" );

            UInt16 nLength = (UInt16)( HEADER_LENGTH + Length );
            Byte[] auFinal = new Byte[ nLength ];
            BinaryWriter writer = new BinaryWriter( new MemoryStream( auFinal ) );
            
            writer.Write( SOM_MARK );
            writer.Write( nLength );
            // Incremented before it is written, wrapping to 0 after 65535 under C#'s default
            // unchecked arithmetic. Unpack compares replies against this new value.
            m_nSequenceNumber++;
            writer.Write( m_nSequenceNumber );
            writer.Write( (UInt16) 2 );

            writer.Close();

            Array.Copy( Buffer, Index, auFinal, HEADER_LENGTH, Length );

            return auFinal;
        }

        /// <summary>
        /// Takes one frame from the start of the region. With fewer than 8 bytes it returns null
        /// and leaves Index and Length unchanged; otherwise it returns the payload, moves Index
        /// past the frame and subtracts the frame size from Length. A frame whose size is larger
        /// than Length throws instead of waiting for more bytes.
        /// </summary>
        public Byte[] Unpack( Byte[] Buffer, ref Int32 Index, ref Int32 Length )
        {
            Byte[] auData = null;
            Int32 nMinMsgSize = HEADER_LENGTH;

            // Sanity check..
            if( Index + Length > Buffer.Length ) throw new ArgumentException( "Index and Length refer to data outside Buffer array" );

            if( Length >= nMinMsgSize )
            {
                Int32 nOffset = Index;

                for( Int32 nByte = 0; nByte < SOM_MARK.Length; nByte++ )
                {
                    if( Buffer[ nOffset ] != SOM_MARK[ nByte ] )
                    {
                        throw new ArgumentException( String.Format( "Buffer does not contain a correctly packaged message. SOM not found at index {0}", nOffset ), "Buffer" );
                    }
                    nOffset++;
                }

                // BitConverter reads in machine byte order, which matches the little-endian output
                // of Pack's writer on little-endian machines.
                UInt16 nMessageSize = BitConverter.ToUInt16( Buffer, nOffset );
                if( ( nMessageSize < nMinMsgSize ) || ( nMessageSize > Length ) )
                {
                    throw new ArgumentException( String.Format( "Buffer does not contain a correctly packaged message. Message size is bad: ({1}) at index {0}", nOffset, nMessageSize ), "Buffer" );
                }
                nOffset += 2;

                UInt16 nSequenceNumber = BitConverter.ToUInt16( Buffer, nOffset );
                if( nSequenceNumber != m_nSequenceNumber )
                {
                    throw new ArgumentException( String.Format( "Buffer does not contain a message with the correct sequence number. Expected ({1}) Recieved ({2}) at index {0}", nOffset, m_nSequenceNumber, nSequenceNumber ), "Buffer" );
                }
                nOffset += 2;

                UInt16 nErrorCode = BitConverter.ToUInt16( Buffer, nOffset );
                // A non-zero code throws, so the caller sees the device's failure. It is not an
                // ArgumentException, which readers take for a frame to skip.
                if( nErrorCode != 0x0000 )
                {
                    Console.WriteLine("Message response error reported");
                    throw new InstrumentException( String.Format( "Message response error reported: {0}", nErrorCode ), null );
                }
                nOffset += 2;

                // Extract the data and remove packaging
                Int32 nActualDataLength = nMessageSize - HEADER_LENGTH;
                auData = new byte[ nActualDataLength ];

                Array.Copy( Buffer, nOffset, auData, 0, nActualDataLength );
                nOffset += nActualDataLength;

                // Update the length of the buffer by removing what we have processed so far
                Length = Length - nMessageSize;

                // Set the start index for the next loop so we are always working from the start of 
                // the next buffer
                Index = nOffset;
            }

            return auData;
        }

        #endregion Methods
    }
}
