using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace JalviRel.CommsLibrary
{
    /// <summary>
    /// Finds instruments on the network: a discovery datagram goes to the search address, and
    /// each instrument that hears it answers with its model name.
    /// </summary>
    public static class CommsEthernet
    {
        public const int DISCOVERY_PORT = 5958;

        /// <summary>
        /// How long answers are gathered, in milliseconds.
        /// </summary>
        public const int SEARCH_TIME = 500;

        public static readonly byte[] DISCOVERY_REQUEST = Encoding.ASCII.GetBytes("DISCOVER");

        private static string m_sSearchAddress = IPAddress.Broadcast.ToString();

        /// <summary>
        /// Where the discovery datagram is sent; the broadcast address by default.
        /// </summary>
        public static string SearchAddress
        {
            get { return m_sSearchAddress; }
            set { m_sSearchAddress = value; }
        }

        /// <summary>
        /// One InstrumentInfo per answering address.
        /// </summary>
        public static InstrumentInfo[] FindAllInstruments()
        {
            Dictionary<string, InstrumentInfo> found = new Dictionary<string, InstrumentInfo>();
            using (UdpClient client = new UdpClient(AddressFamily.InterNetwork))
            {
                client.EnableBroadcast = true;
                client.Send(DISCOVERY_REQUEST, DISCOVERY_REQUEST.Length, new IPEndPoint(IPAddress.Parse(m_sSearchAddress), DISCOVERY_PORT));
                Stopwatch sw = Stopwatch.StartNew();
                while (sw.ElapsedMilliseconds < SEARCH_TIME)
                {
                    client.Client.ReceiveTimeout = Math.Max(1, SEARCH_TIME - (int)sw.ElapsedMilliseconds);
                    IPEndPoint remote = null;
                    try
                    {
                        byte[] answer = client.Receive(ref remote);
                        found[remote.Address.ToString()] = new InstrumentInfo(remote.Address.ToString(), Encoding.ASCII.GetString(answer));
                    }
                    catch (SocketException)
                    {
                        break;
                    }
                }
            }
            return found.Values.ToArray();
        }
    }

    /// <summary>
    /// A link to an instrument over UDP: each batch of commands goes out as one datagram, packed
    /// by the packager, and the reply comes back as one.
    /// </summary>
    public class CommsEthernetUDP
    {
        #region Fields

        private string m_sAddress;
        private int m_nPort;
        private int m_nPort2 = -1;
        private CommandSetBase m_CommandSet;
        private ICommandPackager m_CommandPackager;
        private UdpClient m_Client;

        #endregion

        #region Properties

        public string Address
        {
            get { return m_sAddress; }
            set { m_sAddress = value; }
        }

        public int Port
        {
            get { return m_nPort; }
            set { m_nPort = value; }
        }

        /// <summary>
        /// A second port of the instrument; -1 for none.
        /// </summary>
        public int Port2
        {
            get { return m_nPort2; }
            set { m_nPort2 = value; }
        }

        public CommandSetBase CommandSet
        {
            get { return m_CommandSet; }
            set { m_CommandSet = value; }
        }

        public ICommandPackager CommandPackager
        {
            get { return m_CommandPackager; }
            set { m_CommandPackager = value; }
        }

        public bool IsOpen
        {
            get { return m_Client != null; }
        }

        #endregion

        #region Methods

        public void Open()
        {
            m_Client = new UdpClient(AddressFamily.InterNetwork);
            m_Client.Connect(IPAddress.Parse(m_sAddress), m_nPort);
        }

        public void Close()
        {
            if (m_Client != null)
            {
                m_Client.Close();
                m_Client = null;
            }
        }

        public void SendCommand(ICommandWriter writer)
        {
            byte[] data = writer.ToArray();
            byte[] packet = m_CommandPackager.Pack(data, 0, data.Length);
            m_Client.Send(packet, packet.Length);
        }

        /// <summary>
        /// Waits up to timeout milliseconds for the reply and returns a reader of its data, or
        /// null when nothing came. A datagram that does not unpack, such as a late reply to an
        /// earlier try with another sequence number, is skipped; one that the packager rejects
        /// with another exception, such as an error the instrument reports, throws it. A refused
        /// datagram throws CommsResetException.
        /// </summary>
        public IResponseReader ReadResponse(int timeout)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < timeout)
            {
                m_Client.Client.ReceiveTimeout = Math.Max(1, timeout - (int)sw.ElapsedMilliseconds);
                byte[] packet;
                try
                {
                    IPEndPoint remote = null;
                    packet = m_Client.Receive(ref remote);
                }
                catch (SocketException ex) when (ex.SocketErrorCode == SocketError.TimedOut)
                {
                    return null;
                }
                catch (SocketException ex) when (ex.SocketErrorCode == SocketError.ConnectionReset || ex.SocketErrorCode == SocketError.ConnectionRefused)
                {
                    throw new CommsResetException("The instrument refused the datagram", ex);
                }

                int nIndex = 0;
                int nLength = packet.Length;
                try
                {
                    byte[] data = m_CommandPackager.Unpack(packet, ref nIndex, ref nLength);
                    if (data != null && data.Length > 0)
                    {
                        return m_CommandSet.GetResponseReader(data);
                    }
                }
                catch (ArgumentException ex)
                {
                    Console.WriteLine("Reply skipped: {0}", ex.Message);
                }
            }
            return null;
        }

        #endregion
    }
}
