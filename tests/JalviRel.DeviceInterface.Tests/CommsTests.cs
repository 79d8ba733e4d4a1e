/*
 * Exercises a UDP command link against a local peer socket, plus an S-record decoder. The peer
 * receives each request and checks its header, then answers with hand-built frames that reuse the
 * request's sequence number from the shared packager. The tests check that a reply with an older
 * sequence number is dropped, that a nonzero status field raises InstrumentException, and that
 * sending to a port with no listener surfaces as CommsResetException on the next read. The
 * S-record test decodes a one-record image and rejects a bad checksum and a wrong record count.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using JalviRel.CommsLibrary;
using JalviRel.DeviceInterface.ZenviraXCD;
using Xunit;

namespace JalviRel.DeviceInterface.Tests
{
    public class CommsTests
    {
        /// <summary>
        /// The packager is passed in rather than created here, so a test can read the
        /// SequenceNumber it stamps on each command and echo it back in replies.
        /// </summary>
        private static CommsEthernetUDP OpenLink(int nPort, CommandPackagerXCD packager)
        {
            CommsEthernetUDP link = new CommsEthernetUDP();
            link.Address = "127.0.0.1";
            link.Port = nPort;
            link.CommandSet = new CommandSetXCD();
            link.CommandPackager = packager;
            link.Open();
            return link;
        }

        /// <summary>
        /// Builds a reply frame: two marker bytes, then three little-endian ushorts (total length,
        /// sequence, status), then the payload. The header is 8 bytes, so two data bytes give a
        /// length field of 10.
        /// </summary>
        private static byte[] Frame(ushort nSequence, params byte[] data)
        {
            MemoryStream frame = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(frame);
            writer.Write(new byte[] { 0xFC, 0x18 });
            writer.Write((ushort)(8 + data.Length));
            writer.Write(nSequence);
            // A zero status means success; the error test overwrites byte 6 afterwards to report a
            // failure.
            writer.Write((ushort)0);
            writer.Write(data);
            return frame.ToArray();
        }

        [Fact]
        public void ReplyToAnEarlierTryIsSkippedAndAReportedErrorThrows()
        {
            // Port 0 makes the OS pick a free port, which is then read back from LocalEndPoint and
            // given to the link.
            using (UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                CommandPackagerXCD packager = new CommandPackagerXCD();
                CommsEthernetUDP link = OpenLink(((IPEndPoint)peer.Client.LocalEndPoint).Port, packager);
                CommandWriterBin writer = new CommandWriterBin();
                writer.Write((byte)1);
                link.SendCommand(writer);

                IPEndPoint remote = null;
                byte[] request = peer.Receive(ref remote);
                // A one-byte command gives a length field of 8 + 1 = 9, which appears as bytes 9,
                // 0 because the field is little-endian.
                Assert.Equal(new byte[] { 0xFC, 0x18, 9, 0 }, request.Take(4));
                Assert.Equal(packager.SequenceNumber, BitConverter.ToUInt16(request, 4));
                // The ushort cast makes the older sequence wrap to 65535 when the current one is
                // 0. The stale frame is sent first, so the link has to skip it to find the real
                // reply.
                byte[] stale = Frame((ushort)(packager.SequenceNumber - 1), 7);
                byte[] reply = Frame(packager.SequenceNumber, 8, 9);
                peer.Send(stale, stale.Length, remote);
                peer.Send(reply, reply.Length, remote);

                IResponseReader reader = link.ReadResponse(1000);
                Assert.Equal(2, reader.Length);
                Assert.Equal(8, ((ResponseReaderBin)reader).ReadByte());
                // Nothing else was sent, so a second read returns null after its wait. This shows
                // the stale frame was discarded and not kept for later.
                Assert.Null(link.ReadResponse(100));

                link.SendCommand(writer);
                peer.Receive(ref remote);
                byte[] failed = Frame(packager.SequenceNumber, 8, 9);
                // The sequence matches, so only the nonzero status byte makes the read throw.
                failed[6] = 1;
                peer.Send(failed, failed.Length, remote);
                Assert.Throws<InstrumentException>(() => link.ReadResponse(1000));
                link.Close();
            }
        }

        [Fact]
        public void RefusedDatagramIsACommsReset()
        {
            int nPort;
            using (UdpClient unused = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // The socket is disposed once its port is known, leaving a local port that nothing
                // listens on.
                nPort = ((IPEndPoint)unused.Client.LocalEndPoint).Port;
            }
            CommsEthernetUDP link = OpenLink(nPort, new CommandPackagerXCD());
            CommandWriterBin writer = new CommandWriterBin();
            writer.Write((byte)1);
            link.SendCommand(writer);
            // The send itself does not throw. The refusal is expected to show up only when the
            // link tries to read a reply.
            Assert.Throws<CommsResetException>(() => link.ReadResponse(1000));
            link.Close();
        }

        [Fact]
        public void SRecordChecksAndPlacesWords()
        {
            SRecord srecord = new SRecord();
            srecord.BaseAddress = 0x3E8000;
            // Addresses count 16-bit words from BaseAddress and each word is stored low byte
            // first. Address 0x3E8001 becomes byte offset (0x3E8001 - 0x3E8000) * 2 = 2, and
            // "1234" is stored as 0x34, 0x12.
            byte[] image = srecord.Decode(new MemoryStream(Encoding.ASCII.GetBytes("S30900" + "3E8001" + "1234" + "5678" + "23\r\nS5030001FB\r\n")));
            Assert.Equal(new byte[] { 0, 0, 0x34, 0x12, 0x78, 0x56 }, image);

            // The same data record with checksum C4 instead of 23 must be rejected.
            Assert.Throws<ArgumentException>(() => srecord.Decode(new MemoryStream(Encoding.ASCII.GetBytes("S309003E800112345678C4\r\n"))));
            // The count record declares two data records when only one was given, so decoding
            // fails even though each checksum is valid.
            Assert.Throws<ArgumentException>(() => srecord.Decode(new MemoryStream(Encoding.ASCII.GetBytes("S309003E80011234567823\r\nS5030002FA\r\n"))));
        }
    }
}
