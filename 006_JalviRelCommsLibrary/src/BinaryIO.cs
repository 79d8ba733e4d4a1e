using System.IO;

namespace JalviRel.CommsLibrary
{
    /// <summary>
    /// Writes commands in binary, little-endian.
    /// </summary>
    public class CommandWriterBin : BinaryWriter, ICommandWriter
    {
        public CommandWriterBin()
            : base(new MemoryStream())
        {
        }

        public byte[] ToArray()
        {
            Flush();
            return ((MemoryStream)BaseStream).ToArray();
        }
    }

    /// <summary>
    /// Reads replies in binary, little-endian, from one received buffer.
    /// </summary>
    public class ResponseReaderBin : BinaryReader, IResponseReader
    {
        public ResponseReaderBin(byte[] buffer)
            : base(new MemoryStream(buffer, false))
        {
        }

        public long Position
        {
            get { return BaseStream.Position; }
        }

        public long Length
        {
            get { return BaseStream.Length; }
        }

        public long Seek(long offset, SeekOrigin origin)
        {
            return BaseStream.Seek(offset, origin);
        }
    }

    /// <summary>
    /// Reads results in the same binary form as replies.
    /// </summary>
    public class ResultReaderBin : ResponseReaderBin, IResultReader
    {
        public ResultReaderBin(byte[] buffer)
            : base(buffer)
        {
        }
    }
}
