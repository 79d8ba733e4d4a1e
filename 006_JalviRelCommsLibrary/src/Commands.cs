using System.IO;

namespace JalviRel.CommsLibrary
{
    /// <summary>
    /// Collects the bytes of the commands written to it, to be sent as one batch.
    /// </summary>
    public interface ICommandWriter
    {
        /// <summary>
        /// The bytes written so far; the writer keeps them, so a batch can be sent again.
        /// </summary>
        byte[] ToArray();
    }

    /// <summary>
    /// Reads the replies of one received batch.
    /// </summary>
    public interface IResponseReader
    {
        long Position { get; }

        long Length { get; }

        long Seek(long offset, SeekOrigin origin);
    }

    /// <summary>
    /// Reads results that an instrument delivers by itself.
    /// </summary>
    public interface IResultReader
    {
        long Position { get; }

        long Length { get; }
    }

    /// <summary>
    /// Wraps a batch of commands in the instrument's framing, and takes the framing off a reply.
    /// </summary>
    public interface ICommandPackager
    {
        byte[] Pack(byte[] Buffer, int Index, int Length);

        /// <summary>
        /// Returns the data of the first frame in the buffer, advancing Index and reducing Length
        /// past it; null when no whole frame is there.
        /// </summary>
        byte[] Unpack(byte[] Buffer, ref int Index, ref int Length);
    }

    public abstract class CommandBase
    {
        public abstract void Write(ICommandWriter writer);
    }

    public abstract class ResponseBase
    {
        public abstract void Read(IResponseReader reader);

        /// <summary>
        /// The size in bytes of the reply that was read.
        /// </summary>
        public abstract int GetSize();
    }

    public abstract class ResultBase
    {
        public abstract void Read(IResultReader reader);

        public abstract int GetSize();
    }

    /// <summary>
    /// An instrument's protocol: the writers and readers it uses, and how replies and results
    /// are told apart.
    /// </summary>
    public abstract class CommandSetBase
    {
        public abstract ICommandWriter GetCommandWriter();

        public abstract IResponseReader GetResponseReader(byte[] responseBuffer);

        /// <summary>
        /// Reads the next reply, or returns null when the reader holds no whole reply.
        /// </summary>
        public abstract ResponseBase ParseResponse(IResponseReader reader);

        public abstract IResultReader GetResultReader(byte[] resultBuffer);

        public abstract ResultBase ParseResult(IResultReader reader);
    }
}
